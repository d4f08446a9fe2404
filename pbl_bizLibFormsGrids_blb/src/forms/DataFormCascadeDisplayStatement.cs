using System;

namespace pbl_bizLibFormsGrids_blb.classes.forms
{
 /// <summary>
 /// The cascade display rules of a form; nothing reads or writes any rule yet, so it holds none.
 /// </summary>
 [Serializable]
 public class DataFormCascadeDisplayStatement
 {
 }
}
