namespace kavsdk8l3.Enums
{
    /// <summary>
    /// HRESULT layout: bit 31 marks failure, bits 16 to 26 hold the facility, and the low 16 bits
    /// hold the code. Failure codes exceed int.MaxValue, hence the uint base.
    /// </summary>
    public enum ResultCode : uint //uint
    {
	    S_OK = 0x00000000, // Operation successful
        S_FALSE = 0x00000001, // Operation successful, but returned some data

	    E_FAIL = 0x80004005, // Unspecified error
        E_UNEXPECTED = 0x8000FFFF, // Catastophic failure
        /// <summary>
        /// Facility 7 wraps a Win32 error: 0x80070057 carries code 0x57, which is 87.
        /// </summary>
        E_INVALIDARG = 0x80070057, // One or mopre arguments are invalid
        E_OUTOFMEMORY = 0x8007000E, // Failed to allocate necessory memory
        E_NOTIMPL = 0x80004001, // Not implemented
	
        /// <summary>
        /// SDK codes use facility 4 with codes from 0x258; for example, 0x8004025F is code 607.
        /// Members are not in numeric order.
        /// </summary>
        KAV_E_QUEUE_OVERFLOW = 0x80040258, // Event Queue overflow
        KAV_E_MOD_NOT_FOUND = 0x80040259, // No Anti-Virus databases were found - probably not installed 
        KAV_E_INVALID_BASES = 0x8004025b, // Incorrect format or update of anti-virus databases
        KAV_E_PRODUCT_NOT_REGISTERED = 0x8004025c, // Not registered
        KAV_E_LICENSE_EXPIRED_OR_MISSING = 0x8004025d, // Key file is missing or the license is expired
        KAV_E_LICENSE_LIMITED = 0x8004025e, // License restrictions violation
        KAV_E_TIMEOUT = 0x8004025f, // The operation is terminated due to timeout
        KAV_E_OUT_OF_SPACE = 0x80040260, // Insufficient disk space
        KAV_E_ACCESS_DENIED = 0x80040262, // Event though the request appeared to succeed, data has not actually been received or sent
        KAV_E_MAILBOMB_SUSPICIOUS = 0x80040263, // Message with the suspicious content
        KAV_E_NEED_REBOOT = 0x80040264, // To complete operation, reboot is required
        KAV_E_WRITE_ERROR = 0x80040261, // Notifies writing errot
        KAV_E_READ_ERROR = 0x80040265, // Notifies reading errot
        KAV_E_DELETE_ON_REBOOT_FAILED = 0x80040266, // Notifies failure to delete file on reboot
        KAV_E_DISINFECT_ON_REBOOT_FAILED = 0x80040267, // Notifies failure to disinfect file on reboot
        KAV_E_DISK_USAGE_LIMIT_EXCEEDED = 0x80040268, // Notifies that the limit set for backup (size of drive) has exceeded
        KAV_E_INIT_IN_PROGRESS = 0x80040269, // Notifies a function was called during the initialization
        KAV_E_UNINIT_IN_PROGRESS = 0x8004026a, // Notifies a function was called during the deinitialization
        KAV_E_SET_SETTINGS_IN_PROGRESS = 0x8004026b, // Notifies a function was called while parameters were set
        KAV_E_UPDATE_IN_PROGRESS = 0x8004026c, // Notifies a function was called during the update
        KAV_E_RELOAD_IN_PROGRESS = 0x8004026d, // Notifies a function was called while reloalding
        /// <summary>
        /// Despite the S_ prefix, bit 31 is set, so a failure test on that bit treats this result
        /// as failed.
        /// </summary>
        KAV_S_INIT_ROLLBACK_SUCCEEDED = 0x8004026e, // Notifies the successful rollback to previous license
        KAV_E_INIT_ROLLBACK_FAILED = 0x8004026f, // Notifies the failure of rollback to previous license
        KAV_E_NOT_ALL_COMPONENTS_UPDATED = 0x80040270, // Notifies of failure to update one or more components
        KAV_E_PROXY_ERROR = 0x80040271, // Common error when proxy is used
        KAV_E_DOWNLOAD_ERROR = 0x80040272, // Common error when updating databases
        KAV_E_INVALID_SOURCES = 0x80040273, // Wrong update source
        KAV_E_LICENSE_NEEDS_ONLINE_UPDATE = 0x80040274, // License cannot be used offline (SDK operation mode is KAV_LIC_MODE_ONLINE)
        KAV_E_DOWNLOAD_ERROR_TLS = 0x80040275,  // Failed to download databases via TLS
	    KAV_E_PRODUCT_EOL = 0x80040276,  // Product has reached EOL (End of Licence)
    }
}
