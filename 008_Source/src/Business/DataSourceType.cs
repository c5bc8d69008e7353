namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataSourceType
    {
        Xml,
        File,
        SQLite,
        SQL,
        SQLServer,
        MariaDB,
        RDMS,
        RDMOnline,
        DaldevelOnlineDrive,
        Ftp,
        SFTP,
        WebDavFile,
        DropBox,
        AddOn,
        S3,
        Demo,
        Off,
        MySQL,
        GoogleDrive,
    }
}
