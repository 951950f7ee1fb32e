/*
 * Receives notifications and remote calls from a native web server as JSON text and passes them to
 * the LocalServer given in startWebServer, which must run before either arrives. Notifications
 * report the port the native server started on, while calls go to the owner and its string result
 * is returned.
 */
using System.Collections.Generic;
using UnityEngine;
using SeldeVik;

namespace SeldeVik
{
    public class BratazoHttpServer : MonoBehaviour {
      private System.Action<string> callback;
      private LocalServer owner;
      private static BratazoHttpServer self;
      
      public BratazoHttpServer() {
        self = this;
      }
      
      public void startWebServer(LocalServer o, System.Action<string> cb=null) {
        Logger.debug("BratazoHttpServer.startWebServer. InEditor = " + (Application.platform == RuntimePlatform.OSXEditor));
        owner = o;
        callback = cb;
      }
      
      public void rpcResponse(int requestId, string result) {
        Logger.debug("Calling webView.rpcResult " + requestId + " " + result);
      }
      
      public void notifyFromNative1(string s) {
        Debug.Log("BratazoWebView: notifyFromNative " + s);
        try {
          var j = (Dictionary<string, object>)SeldeVik.MiniJSON.Json.Deserialize(s);
          if(j.ContainsKey("kind") && j["kind"].Equals("nativeWebServerStarted")) {
            // MiniJSON yields integers as long, so the value is unboxed as long before narrowing
            // to int; a null parse result, a missing key or an unset owner throws here and is only
            // logged below.
            int portNumber = (int)(long)j["port"];
            owner.setNativePortNumber(portNumber);
          }
          else {
            Debug.Log("BratazoWebView.notifyFromNative: Cannot interpret dictionary");
          }
        }
        catch(System.Exception e) {
          Logger.debug("BratazoWebView.notifyFromNative: Failed to parse string " + e);
        }
      }
      
      public string rpcFromNative1(string s) {
        Debug.Log("BratazoWebView: rpcFromNative " + s);
        // Unlike notifications, parse or cast failures here are not caught and reach the caller.
        var j = (Dictionary<string, object>)SeldeVik.MiniJSON.Json.Deserialize(s);
        Logger.debug("BratazoWebView.rpcFromNative: Parsed call.");
        string result = owner.performRpcToString(j);
        Logger.debug("BratazoWebView.rpcFromNative: Result: " + result);
        return result;
      }
    }
}
