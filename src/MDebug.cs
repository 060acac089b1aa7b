/*
 * Sends Unity log messages to an on-screen panel and to a log file, each gated by its own level
 * mask and on/off flag. The static constructor hooks Application.logMessageReceived, so once
 * MDebug has been touched, the Info, Log, Error and Warning wrappers here, like any other Debug
 * call, reach ProcessExceptionReport. File writing stays off until SetWriteLog(true), while the
 * screen panel is on by default.
 */
using System.Text;
using UnityEngine;

using StackFrame = System.Diagnostics.StackFrame;
using StackTrace = System.Diagnostics.StackTrace;
using System;
using System.Diagnostics;

public class MDebug
{
    private static LogWriter _logWriter;
    public static LogLevel CurrentLogLevels = LogLevel.Error|LogLevel.Info|LogLevel.Warning;
    public static LogLevel CurrentScreenLevels = LogLevel.Error;
    public static LogLevel CurrentWriteLevels = LogLevel.Error;
    private static bool _isOpenWrite = false;
    private static bool _isOpenScreenDebug = true;
    private static Application.LogCallback cl;

    static MDebug()
    {
        Application.logMessageReceived += ProcessExceptionReport;
    }
    private static void ProcessExceptionReport(string message, string stackTrace, LogType type)
    {
        // Assert and any type not listed stay at Debug.
        LogLevel level = LogLevel.Debug;
        switch (type)
        {
            case LogType.Assert:
                {
                    level = LogLevel.Debug;
                    break;
                }
            case LogType.Error:
                {
                    level = LogLevel.Error;
                    break;
                }
            case LogType.Exception:
                {
                    level = LogLevel.Error;
                    break;
                }
            case LogType.Log:
                {
                    level = LogLevel.Info;
                    break;
                }
            case LogType.Warning:
                {
                    level = LogLevel.Warning;
                    break;
                }
            default:
                {
                    break;
                }
        }
        // The test passes only when every bit of level is also set in the mask, so only levels
        // included in CurrentScreenLevels reach the panel.
        if (level == (CurrentScreenLevels & level) && _isOpenScreenDebug)
        {
            MonoSingleton<ScreenDebug>.Instance.LogInfo(message + '\n' + stackTrace, stackTrace, type);
        }
        if (level == (CurrentWriteLevels & level) && _isOpenWrite)
        {
            WriteLog(" [SYS_" + level + "]: " + message + '\n' + stackTrace, level);
        }
    }

    public static void WriteLog(string message, LogLevel level)
    {
        // The timestamp is joined to the message with no separator, so ProcessExceptionReport adds
        // its own leading space. The LogWriter is created on the first write, which creates the
        // log folder and opens the day's file.
        string msg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff") + message;
        if (_logWriter == null)
        {
            _logWriter = new LogWriter();
        }
        _logWriter.WriteLog(msg, level);
    }

    public static void Release()
    {
        if (_logWriter != null) _logWriter.Release();
    }

    private static string GetStacksInfo()
    {
        StringBuilder builder = new StringBuilder();
        StackTrace trace = new StackTrace(true);
        StackFrame[] frames = trace.GetFrames();
        // Starting at 2 skips the frame of this method and the frame of its direct caller.
        for (int i = 2; i < frames.Length; i++)
        {
            builder.AppendLine(frames[i].ToString());
        }
        return builder.ToString();
    }

    public static void Info(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void Log(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void Error(string message)
    {
        UnityEngine.Debug.LogError(message);
    }


    public static void Warning(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void SetWriteLog(bool isOpen)
    {
        _isOpenWrite = isOpen;
    }

    public static void SetScreenDebug(bool isOpen)
    {
        _isOpenScreenDebug = isOpen;
    }
}
