namespace BriteZa.Bases
{
    /// <summary>
    /// Results of backing up and restoring user data (HandleUserDataForm.BackupAndRestoreUserData),
    /// numbered after ClearUserData's 1730-1733.
    /// </summary>
    public enum ErrorCode
    {
        USERDATA_BACKUP_ALREADY_EXTIST = 1740,
        USERDATA_BACKUP_ALREADY_EXTIST_QUIT = 1741,
        USERDATA_BACKUP_SOURCE_NOT_EXIST = 1742,
        USERDATA_RESTORE_BACKUP_NOT_EXIST = 1743,
        USERDATA_BACKUP_EXPORT_REG64_FAIL = 1744,
        USERDATA_BACKUP_EXPORT_REG32_FAIL = 1745,
        USERDATA_RESTORE_IMPORT_REG64_FAIL = 1746,
        USERDATA_RESTORE_IMPORT_REG32_FAIL = 1747,
        USERDATA_BACKUP_RESTORE_UNKNOW_EXCEPTION = 1748
    }
}
