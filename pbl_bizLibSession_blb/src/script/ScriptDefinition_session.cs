using raldelio.system.script;
using System;
using System.Collections;
using raldelio.data.context;
using pbl_bizLibSession_blb.context;
using raldelio.data.objects;
using pbl_bizLibSession_blb.classes;
using raldelio.data.information;
using cor_runtime_wdl.application.rights;
using pbl_bizLibSession_blb.classes.preferences;
using pbl_bizLibSession_blb.classes.selection;

namespace pbl_bizLibSession_blb.script
{
/// <summary>
/// Definition of all script functions of session
/// </summary> 
    public class ScriptDefinition_session :ScriptDefinition
    {
        //** functions for variables
        public static Visitor Var_CurrentVisitor (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord)
            {
            // Assumes a "session" business context is registered; a different context type makes
            // the cast throw.
            return  (aDataContext != null ? ((DataContext_session)aDataContext.GetBusinessDataContext ("session")).GetCurrentVisitor() : null );
            }
        public static string Var_CurrentVisitor_Login (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord)
            {
            // These accessors read the value produced by the parent script word and return a
            // neutral result when it is not a Visitor.
            if (aScriptWord.ParentScriptWord != null)
                if (aScriptWord.ParentScriptWord.VariableValue != null)
                    if (aScriptWord.ParentScriptWord.VariableValue is Visitor lVisitor)
                        return lVisitor.CompleteLogin;
            return "";
            }
        public static string Var_Visitor_UserId (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord)
            {
            if (aScriptWord.ParentScriptWord != null)
                if (aScriptWord.ParentScriptWord.VariableValue != null)
                    if (aScriptWord.ParentScriptWord.VariableValue is Visitor lVisitor)
                        return lVisitor.GetUserIntId().ToString();
            // A missing visitor yields the script false marker rather than an empty string, while
            // a visitor with a non-numeric id yields "0".
            return "%False()";
            }
        public static string Var_Visitor_IsLogged (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord)
            {
            if (aScriptWord.ParentScriptWord != null)
                if (aScriptWord.ParentScriptWord.VariableValue != null)
                    if (aScriptWord.ParentScriptWord.VariableValue is Visitor lVisitor)
                        return lVisitor.SessionManager.IsLogged ? "%True()" : "%False()";
            return "%False()";
            }
        public static string Var_CurrentVisitor_UserRight (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord,string aEntityKind,string aRightName)
            {
            return Var_CurrentVisitor_UserRight_Value (aDataContext,someInterpretationVariables,aScriptWord,aEntityKind,aRightName);
            }
        public static string Var_CurrentVisitor_UserRight_Value (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord,string aEntityKind,string aRightName)
            {
            // Both arguments arrive as script text and are unwrapped before use. The rule key
            // joins them with "#", for example entity "order" and right "edit" give "order#edit".
            aRightName = StringParser.GetValueFromText (aRightName);
            aEntityKind = StringParser.GetValueFromText (aEntityKind);
            if (aDataContext == null)
                return null;
            Visitor lVisitor = ((DataContext_session)aDataContext.GetBusinessDataContext ("session")).GetCurrentVisitor ();
            if (lVisitor != null)
                return lVisitor.SessionManager.CurrentVisitor.GetRightStatement ("*").GetRuleValue (aEntityKind + "#" + aRightName).ToString ().ToUpper ();
            return null;
            }

        public static UserSelection Var_CurrentVisitor_Selection (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord,string aObjectName)
            {
            aObjectName = StringParser.GetValueFromText (aObjectName);
            if (aDataContext == null)
                return null;
            // A selection placed on the current request wins over the stored one, and aObjectName
            // is then ignored.
            UserSelection lSel = ((DataContext_session)aDataContext.GetBusinessDataContext ("session")).GetCurrentRequestSelectionObject ();
            if (lSel != null)
                return lSel;
            // Without a current visitor this gives null, as the session variant below does.
            return ((DataContext_session)aDataContext.GetBusinessDataContext ("session")).GetCurrentVisitor ()?.SelectionStatement.GetSelection (InformationPersistenceLevel.Temporary,aObjectName);
            }
        public static UserSelection Var_CurrentVisitor_SessionSelection (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord,string aObjectName)
            {
            aObjectName = StringParser.GetValueFromText (aObjectName);
            if (aDataContext == null)
                return null;
            Visitor lVisitor = ((DataContext_session)aDataContext.GetBusinessDataContext ("session")).GetCurrentVisitor ();
            if (lVisitor != null)
                return lVisitor.SelectionStatement.GetSelection (InformationPersistenceLevel.SessionPersistent,aObjectName);
            return null;
            }
        public static string Var_CurrentVisitor_SessionSelection_Id (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord,string aName)
            {
            string lValue = "";
            aName = StringParser.GetValueFromText (aName);
            // Result is empty when the parent value is not a UserSelection or the id is absent.
            if (aScriptWord.ParentScriptWord != null)
                if (aScriptWord.ParentScriptWord.VariableValue != null)
                    if (aScriptWord.ParentScriptWord.VariableValue is UserSelection lSelection)
                        lValue += lSelection.GetIdValue (aName);
            return lValue;
            }
        public static ObjectAttribute Var_CurrentVisitor_Preference (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord,string aObjectName)
            {
            aObjectName = StringParser.GetValueFromText (aObjectName);
            if (aDataContext == null)
                return null;
            Visitor lVisitor = ((DataContext_session)aDataContext.GetBusinessDataContext ("session")).GetCurrentVisitor();
            if (lVisitor != null)
                return lVisitor.PreferenceStatement.GetAttributeWithName (aObjectName);
            return null;
            }
        public static string Var_CurrentVisitor_Preference_Value (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord)
            {
            string lValue = "";
            if (aScriptWord.ParentScriptWord != null)
                if (aScriptWord.ParentScriptWord.VariableValue != null)
                    if (aScriptWord.ParentScriptWord.VariableValue is ObjectAttribute lPreference)
                        lValue += lPreference.GetValue (default (DataExpressionKind),null,null);
            return lValue;
            }
        public static string Var_CurrentVisitor_CurrentUICulture (DataContext aDataContext,Hashtable someInterpretationVariables,DynamicScriptWord aScriptWord)
            {
            if (aDataContext == null)
                return "";
            Visitor lVisitor = ((DataContext_session)aDataContext.GetBusinessDataContext ("session")).GetCurrentVisitor();
            if (lVisitor != null)
                return lVisitor.PreferenceStatement.CurrentUICultureName;
            return "";
            }
        }//class
}//namespace
