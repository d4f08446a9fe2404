/*
 * Builds a compact local timestamp in the form yyyyMMddHHmmss by joining six parts, each padded to
 * two digits. For example, March 5 at 9:07:02 becomes "…0305090702". The hour is on the 24-hour
 * clock, and each part reads DateTime.Now on its own.
 */
using System;

namespace raldelio.system
{
    public static class SystemHandler
    {
        public static string GetCurrentTimeStamp ()
        {
            string[] oCurrentTimeStamp =
            {
                DateTime.Now.Year.ToString (), 
                
                DateTime.Now.Month >= 10 ? DateTime.Now.Month.ToString () : "0" + DateTime.Now.Month.ToString (), 
                
                DateTime.Now.Day < 10 ? "0" + DateTime.Now.Day.ToString () : DateTime.Now.Day.ToString (), 
                
                DateTime.Now.Hour < 10 ? "0" + DateTime.Now.Hour.ToString () : DateTime.Now.Hour.ToString (),
                
                DateTime.Now.Minute < 10 ? "0" + DateTime.Now.Minute.ToString () : DateTime.Now.Minute.ToString (),
                
                DateTime.Now.Second < 10 ? "0" + DateTime.Now.Second.ToString () : DateTime.Now.Second.ToString ()
            };
            
            return string.Concat ( oCurrentTimeStamp );
        }
    }
}
