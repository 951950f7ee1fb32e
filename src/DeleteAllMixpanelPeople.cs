/*
 * Deletes people profiles from Mixpanel in batches: for each batch it asks the game backend for a
 * deletion payload, then posts that payload to Mixpanel's engage endpoint. DeleteAll starts up to
 * five parallel chains. Each chain runs DeleteCoroutine and then SendEventCoroutine, which starts
 * the chain's next batch further along. All coroutines run on one persistent host object created
 * on first use, and every chain shares the static counters. DeleteAllMixpanelPeopleMono starts the
 * process from its inspector values.
 */
using System;
using UnityEngine;
using System.Collections;



public static class DeleteAllMixpanelPeople
{
    class CoroutineHost : MonoBehaviour { }

    private static MonoBehaviour _coroutineObject;
    /// <summary>
    /// Grows by the batch size after every Mixpanel reply, whether it succeeded or not; DeleteAll
    /// adds it to originalOffset to decide whether anything is left.
    /// </summary>
    static int nrDeleted = 0;
    public static int originalOffset = 0;

    /// <summary>
    /// Counts backend requests in flight, so DeleteAll starts only enough chains to bring the total
    /// to five.
    /// </summary>
    static int nrWWW = 0;
    static int nrChains = 0;

    static string backendAdress = "http://backend.game-backend.example/";
    
    public static void DeleteAll(int offset, int nrToDelete, int totalToDelete)
    {

        if (originalOffset + nrDeleted >= totalToDelete)
            return;

        Debug.Log("Offest: " + offset + " / NrDeleted: " + nrDeleted + " / TotalToDelete: " + totalToDelete + " / NrWWW: "+nrWWW);
        // With no requests pending this is 5, e.g. offset 100 with batches of 10 starts chains at
        // 100, 110, 120, 130 and 140.
        nrChains = 5 - nrWWW;
        for (int i = 0; i < nrChains; i++)
            StartCoroutine(DeleteCoroutine(offset + i * nrToDelete, nrToDelete, totalToDelete));
    }
    public static IEnumerator DeleteCoroutine(int offset, int nrToDelete, int totalToDelete)
    {
        string url = backendAdress+ "DeleteMixpanelPeople.php";
        nrWWW++;
        WWWForm form = new WWWForm();
        form.AddField("offset", offset);
        form.AddField("count", nrToDelete);

        WWW www = new WWW(url, form);

        yield return www;

         string mixurl = "http://api.mixpanel.com/engage/";

        // A chain ends here if the backend errors or answers "0"; only the else branch carries the
        // batch on to Mixpanel and so to the next batch.
        if (www.error != null)
            Debug.LogWarning("Error getting people Event from server: " + www.error);
        else if (www.text.Trim() == "0")
            Debug.LogWarning("Error gettin people Event froms server: " + www.text);
        else
            StartCoroutine(SendEventCoroutine(mixurl, CustomUtility.Base64Encode(www.text),offset,nrToDelete,totalToDelete));

        www.Dispose();
        nrWWW--;
    }

    static IEnumerator SendEventCoroutine(string url, string jsonData, int offset, int nrToDelete, int totalToDelete)
    {
        WWWForm form = new WWWForm();
        form.AddField("data", jsonData);
        form.AddField("verbose", 1);
        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
            Debug.LogWarning("Error deleting people from Mixpanel: " + www.error);
        else if (www.text.Trim().Contains("0"))
            Debug.LogWarning("Error deleting people from Mixpanel: " + www.text);
        else
            Debug.Log("Success deleting people from Mixpanel: " + www.text);
        nrDeleted+= nrToDelete;
        // Each of the chains DeleteAll started goes on past the batches of the others.
        offset += nrChains * nrToDelete;
        if (offset < totalToDelete)
            StartCoroutine(DeleteCoroutine(offset, nrToDelete, totalToDelete));
        www.Dispose();


    }

    public static void StartCoroutine(IEnumerator coroutine)
    {
        // The host is created once and kept across scene loads, so running chains survive a scene
        // change.
        if (_coroutineObject == null)
        {
            var newCoroutineObject = new GameObject("Mixpanel_Delete_Coroutines");
            GameObject.DontDestroyOnLoad(newCoroutineObject);
            _coroutineObject = newCoroutineObject.AddComponent<CoroutineHost>();
        }
         

         
        _coroutineObject.StartCoroutine(coroutine);
    }
}

public class DeleteAllMixpanelPeopleMono : MonoBehaviour
{
    public int offset, totalToDelete,nrDeletes = 10;
    
	void Start () {
        // Set before DeleteAll because its stop check reads this value.
        DeleteAllMixpanelPeople.originalOffset = offset;
        DeleteAllMixpanelPeople.DeleteAll(offset, nrDeletes, totalToDelete);
	}
	
}
