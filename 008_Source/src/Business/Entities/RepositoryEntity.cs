using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RepositoryEntity
    {
        public Guid ID { get; set; }
        public string Name { get; set; }

        public string Description { get; set; }

        public int ForcedPosition { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        public string ModifiedLoggedUserName { get; set; }

        public string ModifiedUserName { get; set; }

        public static RepositoryEntity ToEntity(System.Data.DataRow row)
        {
            return new RepositoryEntity
            {
                ID = DataSources.DataRowHelper.GetGuidField(row, "ID"),
                Name = DataSources.DataRowHelper.GetStringField(row, "Name"),
                Description = DataSources.DataRowHelper.GetStringField(row, "Description"),
                ForcedPosition = DataSources.DataRowHelper.GetIntField(row, "ForcedPosition"),
                CreationDate = DataSources.DataRowHelper.GetDateTimeField(row, "CreationDate"),
                ModifiedDate = DataSources.DataRowHelper.GetDateTimeField(row, "ModifiedDate"),
                ModifiedLoggedUserName = DataSources.DataRowHelper.GetStringField(row, "ModifiedLoggedUserName"),
                ModifiedUserName = DataSources.DataRowHelper.GetStringField(row, "ModifiedUserName")
            };
        }

        public string IDString => ID.ToString();
    }
}
