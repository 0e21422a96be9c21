namespace RensaRix.Shared.AV
{
    /// <summary>
    /// Values 0 to 5 equal the CALLBACK_RESULT codes of the same name, so a cast keeps their
    /// meaning there. This enum is backed by int, while CALLBACK_RESULT is uint.
    /// </summary>
    public enum DetectionEventResponse : int
    {
        #region Common
        Ok = 0, // CLBK_OK - Continue object processing. If the target is a container, recursively processes its contents.
        Cancel_Object = 1, //CLBK_CANCEL_OBJECT - Cancel processing of the object. In case of multiple threats, cancels their processing only for the current object. The remaining threats in the object that have already been detected are to be forcibly cured. If the user sets the item during the scan, the result is KAV_S_R_CANCELED.
        Cancel_All = 2, //CLBK_CANCEL_ALL - Cancel processing of all objects until the end of AddObjectToScan().
        #endregion
        #region Antivirus
        Clean_Object = 3, //CLBK_CLEAN_OBJECT - Disinfect both infected objects and objects corrupted by malware. The response is valid only after EVENT_ALLOW_CURE. After disinfecting corrupted objects, their status is set to KAV_S_R_NONSCANNED.
        Delete_Object = 4, //CLBK_DELETE_OBJECT - Deletes infected object. In case of multiple threats, only deletes those that were found at the moment of receipt of the response. The response is valid only after the EVENT_ALLOW_DELETE.
        Clean_Delete_Object = 5, //CLBK_CLEAN_DELETE_OBJECT - Validated only after the EVENT_ALLOW_CURE.
        #endregion
        #region System
        /// <summary>
        /// Reboot_Now is 6 and Reboot_Later is 7, but CLBK_REBOOT is 12. These and the PDM values
        /// from 100 need an explicit mapping rather than a cast.
        /// </summary>
        Reboot_Now = 6, //CLBK_REBOOT - Program restart immediately after callback is executed.
        Reboot_Later = 7, //CLBK_RESTART_LATER - Program restart at the next completion.
        #endregion
        #region Proactive Detection
        PDM_Deny = 100, //CLBK_DENY - Cancel the operation with access denied.
        PDM_Terminate = 101, //CLBK_TERMINATE - Terminate or lock the process.
        PDM_Rollback = 102, //CLBK_ROLLBACK - Deploy the previously saved system changes.
        PDM_Delete_Object = 103, //CLBK_DELETE_OBJECT - PDM_Delete_Object - Delete the process that caused the system changes.
        #endregion
    }
}
