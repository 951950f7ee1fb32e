/*
 * Walks the backend's BanCheck.php endpoint batch by batch once the component wakes, posting an
 * offset and a batch size and reading tagged values from each reply. It logs running totals of
 * banned, unbanned and null entries, along with the ids listed under <IDS>. The loop ends after
 * the last batch, on a request error, or once the server's offset reaches maxCount.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;



public class BanBla : MonoBehaviour 
{
    public int startOffset = 0;
    public int loopCount = 0;
    public int startCount = 0;

    #region consts
    public int maxCount = 425814;
    public int batchCount = 10000;
    #endregion

    
    void Awake ()
	{

        StartCoroutine("ConnectToServer");

	}
	IEnumerator ConnectToServer()
	{
		int offset = startOffset;
		// With 425814 and 10000 this gives 43 batches, enough to cover every index up to maxCount.
		loopCount = maxCount / batchCount + 1;
        int banCount = 0;
        int unBanCount = 0;
        int nullCount = 0;
        // A nonzero startOffset skips the earlier batches; for example, startOffset 50000 starts
        // at batch 5.
        startCount = startOffset / batchCount;
        var nullIds = new List<string>();
        var startTime = CustomUtility.GetTimeStamp();

		for (int i = startCount; i < loopCount; i++)
		{
            var batchStartTime = CustomUtility.GetTimeStamp();

			WWWForm form = new WWWForm();
            form.AddField("offset", offset);
            form.AddField("count", batchCount);
            WWW request = new WWW(InitHandler.backendAdress + "BanCheck.php", form);
			yield return request;

			if(!string.IsNullOrEmpty(request.error))
			{
				Debug.Log ("Error: " + request.error);
				request.Dispose();
				yield break;
			}
            Debug.Log(request.text);
			if (request.text.Contains ("<COUNT>"))
			{
				// Each value is taken as the second non-empty piece of the reply split on its tag;
				// int.Parse throws if that piece is not a plain integer.
				string[] parts = request.text.Split(new string[]{"<COUNT>"}, System.StringSplitOptions.RemoveEmptyEntries);
                banCount += int.Parse(parts[1]);
                Debug.Log("Banned: " + parts[1] + " BanCount: " + banCount);
			}
			if (request.text.Contains ("<UNBAN>"))
			{
				string[] parts = request.text.Split(new string[]{"<UNBAN>"}, System.StringSplitOptions.RemoveEmptyEntries);
                unBanCount += int.Parse(parts[1]);
                Debug.Log("UnBanned: " + parts[1] + " UnBanCount: " + unBanCount);
            }
			if (request.text.Contains ("<OFFSET>"))
			{
				string[] parts = request.text.Split(new string[]{"<OFFSET>"}, System.StringSplitOptions.RemoveEmptyEntries);
				// The next request continues from the offset the server returns rather than adding
				// batchCount.
				offset = int.Parse(parts[1]);
			}
            if (request.text.Contains("<NULLCOUNT>"))
            {
                string[] parts = request.text.Split(new string[] { "<NULLCOUNT>" }, System.StringSplitOptions.RemoveEmptyEntries);
                nullCount += int.Parse(parts[1]);
                Debug.Log("Null: " + parts[1] + " NullCount: " + nullCount);

            }
            if (request.text.Contains("<IDS>"))
            {
                string[] parts = request.text.Split(new string[] { "<IDS>" }, System.StringSplitOptions.RemoveEmptyEntries);
                // <IDS> holds a JSON array; each element is cast to string and kept for the final
                // log.
                var ids = PelvoViaNewExtensions.listFromJson(parts[1]);
                for (int q = 0; q < ids.Count; q++)
                {
                    nullIds.Add((string)ids[q]);
                }
            }
            Debug.Log("Offset:" + offset + "Time: " + (CustomUtility.GetTimeStamp() - batchStartTime));

            request.Dispose();
            if (offset >= maxCount)
                break;
            
		}

        Debug.Log("NullJsons: " + PelvoViaNewExtensions.toJson(nullIds));
        Debug.Log("EndTime: " + (CustomUtility.GetTimeStamp() - startTime));
    }
}
