/*
 * Four log categories with values 0 to 3, and the handler that receives a category and a message.
 */
using System;

namespace IxdaZo
{
    public enum LogType
    {
        LOG_TYPE_COMMAND,
        LOG_TYPE_REPLY,
        LOG_TYPE_MESSAGE,
        LOG_TYPE_VERBOSE
    }

    public delegate void LogEventHandler(Object sender, global::IxdaZo.LogType type, String message);
}
