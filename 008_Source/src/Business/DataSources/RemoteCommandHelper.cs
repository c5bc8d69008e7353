using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>Runs remote commands through a data source's server: the parameter goes as the command's argument, the output comes back as the result.</summary>
    public static class RemoteCommandHelper
    {
        public static void ExecuteBatchRemoteCommands(RemoteCommandBatchContext batch, Func<RemoteCommandBatchInput, RemoteCommandBatchResult> execute)
        {
            batch.Result = execute(batch.Input);
        }

        public static T ExecuteRemoteCommand<T, U>(string commandName, ConnectionContext context, U parameter, Func<string, RemoteCommandInput, RemoteCommandResult> execute)
        {
            var argument = parameter as string ?? (parameter == null ? null : JsonConvert.SerializeObject(parameter));
            var result = execute(commandName, new RemoteCommandInput { Name = commandName, Argument = argument });
            if (result == null || !result.Success)
            {
                return default(T);
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)result.Output;
            }

            return result.Output == null ? default(T) : JsonConvert.DeserializeObject<T>(result.Output);
        }
    }
}
