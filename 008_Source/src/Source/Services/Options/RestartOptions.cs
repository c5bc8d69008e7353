/*
 * Captures the data source location from the current options when constructed and serializes
 * itself to a string through SerializationManager.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Xml.Serialization;



namespace Daldevel.RemoteDesktopManager.Business.Options
{
	#region RestartOptions

	[Serializable]
	public class RestartOptions
    {
        public RestartOptions()
        {
            DataSourceLocation = OptionManager.Options.DataSourceLocation;
        }

        public static RestartOptions Current
        {
            // Each read builds a new snapshot, so later option changes are not reflected in
            // earlier instances.
            get
            {
                return new RestartOptions();
            }
        }

        public DataSourceLocation DataSourceLocation { get; set; }

        #region Save / Load
        public override string ToString()
        {
            return SerializationManager.SaveObjectToString(this);
        }
        #endregion
    }
    #endregion
}
