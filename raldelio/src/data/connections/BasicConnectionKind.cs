namespace raldelio.data.connections
{
    /// <summary>
    /// Types of connections in CORE
    /// </summary>
    public enum BasicConnectionKind {
        /// <summary>
        /// Members take implicit values in declaration order, so inserting or reordering changes
        /// stored numbers; None is 0 and the default.
        /// </summary>
        None,
        Any,
        FileLocal,
        FileRemote,
        Ftp,
        SFtp,
        Scp,
        Pop3,
        Smtp,
        Imap,
        OleDb,
        SqlClient,
        SqlClientEntity
    }
}
