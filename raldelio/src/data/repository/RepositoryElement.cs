/*
 * Holds the description of one entry in a repository, such as a file or folder listing. It records
 * names and paths, size, timestamps, flags, symbolic link details and the entry kind. It has no
 * behaviour of its own: every value is a plain field behind a get/set property, and the caller
 * fills them in. Two nested enums give the entry kind and the listing style a listing was read in.
 * Nothing here checks that the values agree with each other.
 */
using System;

namespace raldelio.data.repository
{
    public class RepositoryElement
    {
        private string myName;

        public string Name
        {
            get
            {
                return this.myName;
            }
            set
            {
                this.myName = value;
            }
        }

        /// <summary>
        /// A DateTime that is never set stays at DateTime.MinValue, so the timestamps cannot show
        /// whether a time was provided.
        /// </summary>
        private DateTime myCreationTime;

        public DateTime CreationTime
        {
            get
            {
                return this.myCreationTime;
            }
            set
            {
                this.myCreationTime = value;
            }
        }

        private string myFlag;

        public string Flag
        {
            get
            {
                return this.myFlag;
            }
            set
            {
                this.myFlag = value;
            }
        }

        /// <summary>
        /// Stored as ulong, so a length can never be negative, and an unset length reads as 0.
        /// </summary>
        private ulong myLength;

        public ulong Length
        {
            get
            {
                return this.myLength;
            }
            set
            {
                this.myLength = value;
            }
        }

        private RepositoryElementKind myRepositoryElementKind;

        public RepositoryElementKind Kind
        {
            get
            {
                return this.myRepositoryElementKind;
            }
            set
            {
                this.myRepositoryElementKind = value;
            }
        }

        private string myFullName;

        public string FullName
        {
            get
            {
                return this.myFullName;
            }
            set
            {
                this.myFullName = value;
            }
        }

        private string myParentPath;

        public string ParentPath
        {
            get
            {
                return this.myParentPath;
            }
            set
            {
                this.myParentPath = value;
            }
        }

        /// <summary>
        /// Nothing ties this flag to SymbolicLinkPath: each is set on its own, so the path may be
        /// null while the flag is true.
        /// </summary>
        private bool myIsSymbolicLink;

        public bool IsSymbolicLink
        {
            get
            {
                return this.myIsSymbolicLink;
            }
            set
            {
                this.myIsSymbolicLink = value;
            }
        }

        private string mySymbolicLinkPath;

        public string SymbolicLinkPath
        {
            get
            {
                return this.mySymbolicLinkPath;
            }
            set
            {
                this.mySymbolicLinkPath = value;
            }
        }

        private string myDirectoryName;

        public string DirectoryName
        {
            get
            {
                return this.myDirectoryName;
            }
            set
            {
                this.myDirectoryName = value;
            }
        }


        /// <summary>
        /// Defaults to false until the caller sets it, so a freshly built element reads as not
        /// existing.
        /// </summary>
        private bool myExist;

        public bool Exist
        {
            get
            {
                return this.myExist;
            }
            set
            {
                this.myExist = value;
            }
        }

        private string myExtension;

        public string Extension
        {
            get
            {
                return this.myExtension;
            }
            set
            {
                this.myExtension = value;
            }
        }

        private bool myIsReadonly;

        public bool IsReadonly
        {
            get
            {
                return this.myIsReadonly;
            }
            set
            {
                this.myIsReadonly = value;
            }
        }

        private DateTime myLastAccessTime;

        public DateTime LastAccessTime
        {
            get
            {
                return this.myLastAccessTime;
            }
            set
            {
                this.myLastAccessTime = value;
            }
        }

        private DateTime myLastWriteTime;

        public DateTime LastWriteTime
        {
            get
            {
                return this.myLastWriteTime;
            }
            set
            {
                this.myLastWriteTime = value;
            }
        }

        /// <summary>
        /// Leaves every string null and every bool false. Kind reads as File, because File is the
        /// first enum member and so has the value 0.
        /// </summary>
        public RepositoryElement() { }

        /// <summary>
        /// Any is a third value next to File and Folder, and nothing in this class gives it a
        /// meaning.
        /// </summary>
        public enum RepositoryElementKind
        {
            File, Folder, Any
        }

        /// <summary>
        /// Repository element listing style
        /// </summary>
        public enum RepositoryElementListingStyle
        {
            /// <summary>
            /// In declaration order Unix is 0, Windows 1 and Unknown 2, so a default value of this
            /// enum is Unix, not Unknown.
            /// </summary>
            Unix,
            Windows,
            // unknown
            Unknown
        }
    }
}
