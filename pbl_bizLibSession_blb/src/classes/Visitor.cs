/*
 * Visitor holds one session user's identity, kind, preferences, selections and named right
 * statements. The constructor stores the session manager, login, password and kind, and calls
 * DefineInformation only when the object is exactly a Visitor. DefineInformation derives the user
 * id from the login, loads or builds the preferences from a per-user file, trims and saves them,
 * then loads the selections. File paths are built from the session manager's runtime root folder.
 * Right statements are kept under lower-cased names, with "*" as the default name;
 * DefineRightStatement builds and stores them, and GetRightStatement reads them back.
 */
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.system.script;
using raldelio.system.tracking;
using cor_runtime_wdl.application.rights;
using cor_runtime_wdl.business.roles;
using pbl_bizLibSession_blb.classes.preferences;
using pbl_bizLibSession_blb.classes.selection;
using System;
using System.Collections;
using System.Collections.Generic;

namespace pbl_bizLibSession_blb.classes
    {
    public class Visitor
        {
        public enum UserKind
            {
            None,
            Standard,
            Ghost,
            Super,
            Public
            }

        /// <summary>
        /// Stays "0" until DefineInformation replaces it; GetUserIntId parses this value.
        /// </summary>
        private string myUserId = "0";
        private string myCompleteLogin = "";
        private string myPassword = "";
        private SessionManager mySessionManager;
        private UserKind myKind;
        private UserSelectionStatement mySelectionStatement = new UserSelectionStatement ();
        private UserPreferenceStatement myPreferenceStatement = new UserPreferenceStatement ();
        /// <summary>
        /// Keyed by the lower-cased statement name, with "*" for an empty name.
        /// </summary>
        private Hashtable myRightStatements = new Hashtable ();

        public string UserId { get { return myUserId; } set { myUserId = value; } }
        public SessionManager SessionManager
            {
            get { return mySessionManager; }
            }
        public string CompleteLogin
            {
            get { return myCompleteLogin; }
            set { myCompleteLogin = value; }
            }
        public string Password { get { return myPassword; } set { myPassword = value; } }
        public UserKind Kind { get { return myKind; } set { myKind = value; } }

        protected Hashtable RightStatements
            {
            get { return myRightStatements; }
            set { myRightStatements = value; }
            }

        public UserSelectionStatement SelectionStatement
            {
            get { return mySelectionStatement; }
            set { mySelectionStatement = value; }
            }
        public UserPreferenceStatement PreferenceStatement
            {
            get { return myPreferenceStatement; }
            set { myPreferenceStatement = value; }
            }

        public Visitor (SessionManager aSessionManager,string aCompleteLogin,string aPlatformUserPassword,UserKind aUserKind)
            {
            mySessionManager = aSessionManager;
            myCompleteLogin = aCompleteLogin;
            myPassword = aPlatformUserPassword;
            myKind = aUserKind;
            // For a derived type the call is skipped, so an override does not run before the
            // derived constructor body. The derived type must call DefineInformation itself to get
            // an id, preferences and selections.
            if (GetType () == typeof (Visitor))
                DefineInformation ();
            }
        public SessionManager GetSessionManager ()
            {
            return mySessionManager;
            }

        public virtual long GetUserIntId ()
            {
            // Hyphens are stripped before parsing, so "12-34" gives 1234. Any id with letters or
            // dots, such as one built from a login, gives 0.
            long lId = 0;
            if (!long.TryParse (myUserId.Replace ("-","" ),out lId))
                lId = 0;
            return lId;
            }

        public string GetUserFolderPath ()
            {
            // With no session or application manager this returns "", and so do both file-path
            // methods below.
            if (mySessionManager == null)
                return "";
            if (mySessionManager.ApplicationManager == null)
                return "";
            // RuntimeRootFolder is joined with no separator, so it must end in one. With an empty
            // login and UserId "abc", this gives root + users\anonymous\abc\.
            return mySessionManager.RuntimeRootFolder + @"users\" + (string.IsNullOrEmpty (CompleteLogin) ? @"anonymous\" : "") + UserId + @"\";
            }
        public string GetPreferenceFilePath ()
            {
            if (mySessionManager == null)
                return "";
            if (mySessionManager.ApplicationManager == null)
                return "";
            // Preferences are named after the application instance name (.aup), while selections
            // below use the application Id (.aus).
            return GetUserFolderPath () + mySessionManager.ApplicationManager.ApplicationInstanceName + ".aup";
            }
        public string GetSelectionFilePath ()
            {
            if (mySessionManager == null)
                return "";
            if (mySessionManager.ApplicationManager == null)
                return "";
            return GetUserFolderPath () + mySessionManager.ApplicationManager.Id + ".aus";
            }
        public UserRightStatement GetRightStatement (string aName = "*")
            {
            aName = (string.IsNullOrEmpty (aName) ? "*" : aName);
            // A missing name yields a new empty statement that is not stored, so changes to it are
            // lost unless DefineRightStatement is used.
            UserRightStatement lStatement = (UserRightStatement)myRightStatements[aName.ToLower ()];
            if (lStatement == null)
                lStatement = new UserRightStatement ();
            return lStatement;
            }
        public virtual void DefineInformation ()
            {
            // Backslashes become dots and case is lowered, so "DOMAIN\Jdoe" gives "domain.jdoe".
            // An empty login takes an id from BaseObject.NewGuid instead.
            myUserId = (string.IsNullOrEmpty (CompleteLogin) ? BaseObject.NewGuid () : CompleteLogin).Replace ("\\",".").ToLower ();
            // One log is shared by both loads, and its content is not inspected here.
            TaskLog lLog = new TaskLog ();
            myPreferenceStatement = UserPreferenceStatement.Load (GetPreferenceFilePath (),aIsCheckXml: false,aLoadTaskLog: lLog);
            // Loaded preferences are repaired only for their information area, so the user's values
            // stay; a new statement starts from the application defaults and is repaired in full.
            if (myPreferenceStatement != null)
                myPreferenceStatement.Repair (SessionManager.ApplicationManager.OptionStatement,someAttributeAreas: new System.Collections.Generic.List<ObjectAttribute.ObjectAttributeArea> (
                    new ObjectAttribute.ObjectAttributeArea[] { ObjectAttribute.ObjectAttributeArea.Information,
                    ObjectAttribute.ObjectAttributeArea.Information,
                    ObjectAttribute.ObjectAttributeArea.Information | ObjectAttribute.ObjectAttributeArea.Information}));
            else
                {
                this.myPreferenceStatement = new UserPreferenceStatement ();
                // A new statement takes its theme and UI culture from the application's option
                // defaults.
                this.myPreferenceStatement.CurrentTheme = this.SessionManager.ApplicationManager.OptionStatement.DefaultTheme;
                this.myPreferenceStatement.CurrentUICultureName = this.SessionManager.ApplicationManager.OptionStatement.DefaultUICultureName;
                myPreferenceStatement.Repair (SessionManager.ApplicationManager.OptionStatement);
                }
            // Only attributes whose value levels include Runtime are kept, so only those reach the
            // saved file.
            myPreferenceStatement.Attributes.RemoveAll (a => (a.ValueSpecificationLevels.Has (InformationSpecificationLevel.Runtime) == false));
            myPreferenceStatement.SaveXml (GetPreferenceFilePath ());
            // When the load returns null, the visitor starts with an empty selection statement.
            UserSelectionStatement lSelStatement = UserSelectionStatement.Load (GetSelectionFilePath (),aIsCheckXml: false,aLoadTaskLog: lLog);
            if (lSelStatement != null)
                mySelectionStatement = lSelStatement;
            else
                mySelectionStatement = new UserSelectionStatement ();
            }

        public UserRightStatement DefineRightStatement (string aName,List<BusinessRole> someBusinessRoles,List<ApplicationPermission> somePermissions)
            {
            aName = string.IsNullOrEmpty (aName) ? "*" : aName;
            // Starts from any statement already stored under this name, or from a new one, and
            // repairs it against the given permissions.
            UserRightStatement lStatement = GetRightStatement (aName);
            lStatement.RepairRights (somePermissions);
            // An empty role list, or one whose first element is null, applies no role rights.
            if ((someBusinessRoles != null) && (someBusinessRoles.Count > 0) && (someBusinessRoles[0] != null))
                {
                // The first role is applied with DefineIfStarParticipate false, and every later
                // role with true.
                lStatement.UpdateRights (someBusinessRoles[0].RightStatement,DefineIfStarParticipate: false);
                for (int iRole = 1; iRole < someBusinessRoles.Count; iRole += 1)
                    {
                    lStatement.UpdateRights (someBusinessRoles[iRole].RightStatement,DefineIfStarParticipate: true);
                    }
                }
            // Hashtable.Add throws on an existing key, so any earlier entry is removed first.
            // Names differing only in case, such as "Admin" and "admin", share one entry.
            if (myRightStatements.ContainsKey (aName.ToLower ()))
                myRightStatements.Remove (aName.ToLower ());
            myRightStatements.Add (aName.ToLower (),lStatement);
            return lStatement;
            }
        }
    }
