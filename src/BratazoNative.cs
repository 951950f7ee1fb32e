/*
 * Bridges to an Android Java class through Unity's AndroidJavaObject and logs each call on entry
 * and with its result. run passes one string to the static test method and logs the integer it
 * returns, and getPreferredLanguage returns the string from the static getLanguage method.
 * getHttpUserAgent makes no native call and returns the fixed placeholder "?".
 */
using UnityEngine;

#pragma warning disable 168
public class BratazoNative {
    public static void run() {
        Debug.Log("BratazoNative.run");
        AndroidJavaObject aro = new AndroidJavaObject("com.bratazo.bratazonative.BratazoNative");
        int i = aro.CallStatic<int>("test", new object[] {
            "Sam"
        });
        Debug.Log("BratazoNative.run " + i);
    }



    public static string getPreferredLanguage() {
        Debug.Log("BratazoNative.getPreferredLanguage");
        string rc = "?";
        AndroidJavaObject aro = new AndroidJavaObject("com.bratazo.bratazonative.BratazoNative");
        rc = aro.CallStatic<string>("getLanguage");
        Debug.Log("BratazoNative.getPreferredLanguage " + rc);
        return rc;
    }

    public static string getHttpUserAgent() {
        Debug.Log("BratazoNative.getHttpUserAgent");
        string aboutToBeSentOut = "?";
        Debug.Log("BratazoNative.getHttpUserAgent " + aboutToBeSentOut);
        return aboutToBeSentOut;
    }
}
#pragma warning restore 168
