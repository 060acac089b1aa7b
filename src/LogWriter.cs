/*
 * Appends log lines to one text file per day in a log folder under the app's persistent data path,
 * named log_ plus the date as yyyyMMdd. WriteLog hands each line to Write through the delegate's
 * BeginInvoke, so the caller returns at once and Write runs on a thread-pool thread. There a
 * static lock keeps lines from interleaving, and each line is flushed right away.
 */
using System;
using System.IO;
using UnityEngine;

public class LogWriter
{
    private FileStream _fs;
    private StreamWriter _sw;
    private Action<string, LogLevel> _logWriter;
    private static readonly object _locker = new object();
    private string _logPath = Application.persistentDataPath + "/log/";
    private string _logFileName = "log_{0}.txt";
    private string _logFilePath = string.Empty;

    public LogWriter()
    {
        if (!Directory.Exists(_logPath))
        {
            Directory.CreateDirectory(_logPath);
        }
        // The date is fixed when the writer is built, so one instance keeps writing to the same
        // file across midnight.
        _logFilePath = _logPath + string.Format(_logFileName, DateTime.Today.ToString("yyyyMMdd"));
        try
        {
            _logWriter = Write;
            _fs = new FileStream(_logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            _sw = new StreamWriter(_fs);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public void Release()
    {
        lock (_locker)
        {
            if (_sw != null)
            {
                _sw.Close();
                _sw.Dispose();
            }
            if (_fs != null)
            {
                _fs.Close();
                _fs.Dispose();
            }
        }
    }

    private void Write(string msg, LogLevel level)
    {
        lock (_locker)
        {
            try
            {
                if (_sw != null)
                {
                    _sw.WriteLine(msg);
                    _sw.Flush();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }

    public void UpdateLog()
    {

    }

    public void WriteLog(string msg, LogLevel level)
    {
        _logWriter.BeginInvoke(msg, level, null, null);
    }
}
