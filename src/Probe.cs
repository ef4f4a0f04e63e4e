/*
 * Writes time-stamped log and error lines to a file under the persistent data path and to the
 * Unity console, through static methods that use the last Probe to wake.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;

public class Probe : MonoBehaviour
{
    const string kLogFileName = "/Probe.txt";

    private static Probe m_instance = null;
    private TextWriter m_log;

    void Awake()
    {
        m_instance = this;
        // Passing false overwrites the file on each run.
        m_log = new StreamWriter(Application.persistentDataPath + kLogFileName, false, Encoding.UTF8);
    }

    void OnDestroy()
    {
        if (m_log != null)
        {
            m_log.Close();
            m_log = null;
        }
    }

    /// <summary>
    /// Only logs an error when the check fails, without throwing.
    /// </summary>
    public static void Assert(bool comparison, object rawFormat, params object[] args)
    {
        if (!comparison)
        {
            Error(rawFormat, args);
        }
    }

    public static void Error(object rawFormat, params object[] args)
    {
        string format   = rawFormat.ToString();
        string msg      = string.Format(format, args);

        m_instance.m_log.WriteLine(DateTime.Now.ToString() + ">>> " + msg);
        // Flushing each line keeps the file complete should the game stop.
        m_instance.m_log.Flush();

        Debug.LogError(msg);
    }

    public static void Log(object rawFormat, params object[] args)
    {
        string format   = rawFormat.ToString();
        string msg      = string.Format(format, args);

        m_instance.m_log.WriteLine(DateTime.Now.ToString() + "  : " + msg);
        m_instance.m_log.Flush();

        Debug.Log(msg);
    }
}
