namespace ElnoVan
{
    /// <summary>
    /// COM result codes. The lower-case names are the older spellings of the same values.
    /// </summary>
    public enum HResult : int
    {
        S_OK = 0,
        s_OK = S_OK,
        S_FALSE = 1,
        s_False = S_FALSE,
        E_NOTIMPL = unchecked((int)0x80004001),
        E_ABORT = unchecked((int)0x80004004),
        E_FAIL = unchecked((int)0x80004005),
        s_Fail = E_FAIL,
        /// <summary>No node to answer from the assembly area (online).</summary>
        E_NO_NODE_ASBLAREA = unchecked((int)0x80040201),
        /// <summary>No node to answer from the node file (offline).</summary>
        E_NO_NODE_NODEFILE = unchecked((int)0x80040202),
        /// <summary>No node to answer the diagnostic list.</summary>
        E_NO_NODE_DIAGLIST = unchecked((int)0x80040203),
    }
}
