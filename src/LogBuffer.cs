/*
 * Collects log text in one static string shared by every caller. LogLine, LogSent and LogReceived
 * each append one prefixed line ending in Environment.NewLine, and TakeBuffer hands back
 * everything gathered and starts over empty. Instances hold nothing of their own.
 */
using System;

internal sealed class LogBuffer
{
    private static string buffer = string.Empty;
    private static string lastMessage = string.Empty;

    public LogBuffer()
    {
    }

    public static string TakeBuffer()
    {
        // Reads and then resets, so each line is returned once unless SetBuffer puts text back.
        string text = buffer;
        buffer = string.Empty;
        return text;
    }

    public static void SetBuffer(string value)
    {
        buffer = value;
    }

    public static string GetLastMessage()
    {
        return lastMessage;
    }

    public static void LogLine(string value)
    {
        // Only LogLine updates lastMessage; sent and received entries leave it alone.
        lastMessage = value;
        buffer = buffer + StringTable.Lookup(1231834456) + lastMessage + Environment.NewLine;
    }

    public static void LogSent(AppCommand notification, string value)
    {
        buffer = buffer + StringTable.Lookup(1231834444) + notification.ToString() + StringTable.Lookup(1231825129) + value + Environment.NewLine;
    }

    public static void LogReceived(AppCommand notification, string value)
    {
        buffer = buffer + StringTable.Lookup(1231834544) + notification.ToString() + StringTable.Lookup(1231825129) + value + Environment.NewLine;
    }

    public static bool IsPresetCommand(string value)
    {
        // True when value begins with the name of either preset command, from-device or to-device.
        if (!value.StartsWith(AppCommand.LOAD_PRESET_FROM_DEVICE.ToString()))
        {
            return value.StartsWith(AppCommand.LOAD_PRESET_TO_DEVICE.ToString());
        }
        return true;
    }
}
