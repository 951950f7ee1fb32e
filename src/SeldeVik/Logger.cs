/*
 * Writes tagged log lines to Unity's console and forwards messages carrying the REMOTE flag to the
 * server through the engine's dm.sendLogMessage, but only when the current user's settings have
 * "debug" set to "1". Each printed line starts with "KSDK", the UTC time in round-trip format, the
 * managed thread id and the priority. DEBUG messages print only while isDebugBuild is true; higher
 * priorities always print.
 */
using System;
using UnityEngine;
using System.Threading;
using SeldeVik.MiniJSON;

namespace SeldeVik
{

  public class Logger
  {
    /// <summary>
    /// The first four values are levels compared by size; REMOTE and PAIRING1 are bits added to a
    /// level. For example, INFO | REMOTE is 34, which is above DEBUG so it always prints, has the
    /// REMOTE bit set, and appears as "34" because the enum is not marked [Flags].
    /// </summary>
    public enum Priority { DEBUG=1, INFO=2, WARNING=3, FATAL=4, REMOTE=32, PAIRING1=64 };

    static public bool isDebugBuild = true;

    /// <summary>
    /// Matches Unity's log-callback signature and forwards only LogType.Exception entries, as INFO
    /// | REMOTE, together with their stack trace.
    /// </summary>
    public static void handleLog(string logString, string stackTrace, LogType type) {
      if (type==LogType.Exception) {
        debug("Uncaught exception: " + logString + " " + stackTrace, Priority.INFO | Priority.REMOTE);
      }
    }

    public static void enableExceptionHandling() {
    }


    static public void debug(string str) {
      debug(str, Priority.DEBUG);
    }



    static public void debug(string str, Priority prio) {
      if (isDebugBuild || prio > Priority.DEBUG) {
        Debug.Log("KSDK " + DateTime.UtcNow.ToString("o") + " " + Thread.CurrentThread.ManagedThreadId + " " + prio + " " + str);
      }
      if ((prio & Priority.REMOTE) != 0) {
          // track this
           if (Thread.CurrentThread.ManagedThreadId == BratazoEngine.instance.mainThreadId) {
              try {
                  UserStatus userStatus = BratazoEngine.instance.userManager.getUserStatus();
                  if ((userStatus != null) && (userStatus.settings != null) && userStatus.settings.ContainsKey("debug")
                      && userStatus.settings["debug"].Equals("1") ) {
                      BratazoEngine.instance.dm.sendLogMessage(str);
                  }
              } catch (Exception ex) {
                Debug.Log("Logger.debug: Sending to server, got: " +ex);
              }
          }
      }
    }

    public static void debug(object data) {
      debug(data, Priority.DEBUG);
    }

    /// <summary>
    /// Serializes data with MiniJSON for the printed line but sends the raw object. Unlike the
    /// string overload, it tries remote sending on any thread.
    /// </summary>
    public static void debug(object data, Priority prio) {
      if (isDebugBuild || prio > Priority.DEBUG) {
        Debug.Log("KSDK " + DateTime.UtcNow.ToString("o") + " " + Thread.CurrentThread.ManagedThreadId + " " + prio + " " + Json.Serialize(data));
      }
      if ((prio & Priority.REMOTE) != 0) {
        // track this
          try {
              UserStatus userStatus = BratazoEngine.instance.userManager.getUserStatus();
              if ((userStatus != null) && (userStatus.settings != null) && userStatus.settings.ContainsKey("debug") 
                  && userStatus.settings["debug"].Equals("1") ) {
                  BratazoEngine.instance.dm.sendLogMessage(data);
              }
          } catch (Exception ex) {
            Debug.Log("Logger.debug: Sending to server, got: " +ex);
          }
      }
    }

    /// <summary>
    /// Prints the exception's full text only while isDebugBuild is true; otherwise it writes
    /// nothing.
    /// </summary>
    static public void exception(Exception exc, Priority prio=Priority.DEBUG) {
        if (Logger.isDebugBuild) {
            Debug.Log(exc.ToString());
        } 
    }

  }
}
