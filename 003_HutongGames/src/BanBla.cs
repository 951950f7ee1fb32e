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
		int offest = startOffset;
		// With 425814 and 10000 this gives 43 batches, enough to cover every index up to maxCount.
		loopCount = maxCount / batchCount + 1;
        int banCount = 0;
        int unBanCount = 0;
        int nullCount = 0;
        // A nonzero startOffset skips the earlier batches; for example, startOffset 50000 starts
        // at batch 5.
        startCount = startOffset / batchCount;
        var nullIden = new List<string>();
        var startTimer = CustomUtility.GetTimeStamp();

		for (int i = startCount; i < loopCount; i++)
		{
            var timer = CustomUtility.GetTimeStamp();

			WWWForm form = new WWWForm();
            form.AddField("offset", offest);
            form.AddField("count", batchCount);
            WWW myRequest = new WWW(InitHandler.backendAdress + "BanCheck.php", form);
			yield return myRequest;

			if(!string.IsNullOrEmpty(myRequest.error))
			{
				Debug.Log ("Error: " + myRequest.error);
				myRequest.Dispose();
				yield break;
			}
            Debug.Log(myRequest.text);
			if (myRequest.text.Contains ("<COUNT>"))
			{
				// Each value is taken as the second non-empty piece of the reply split on its tag;
				// int.Parse throws if that piece is not a plain integer.
				string[] textSplited = myRequest.text.Split(new string[]{"<COUNT>"}, System.StringSplitOptions.RemoveEmptyEntries);
                banCount += int.Parse(textSplited[1]);
                Debug.Log("Banned: " + textSplited[1] + " BanCount: " + banCount);
			}
			if (myRequest.text.Contains ("<UNBAN>"))
			{
				string[] textSplited = myRequest.text.Split(new string[]{"<UNBAN>"}, System.StringSplitOptions.RemoveEmptyEntries);
                unBanCount += int.Parse(textSplited[1]);
                Debug.Log("UnBanned: " + textSplited[1] + " UnBanCount: " + unBanCount);
            }
			if (myRequest.text.Contains ("<OFFSET>"))
			{
				string[] textSplited = myRequest.text.Split(new string[]{"<OFFSET>"}, System.StringSplitOptions.RemoveEmptyEntries);
				// The next request continues from the offset the server returns rather than adding
				// batchCount.
				offest = int.Parse(textSplited[1]);
			}
            if (myRequest.text.Contains("<NULLCOUNT>"))
            {
                string[] textSplited = myRequest.text.Split(new string[] { "<NULLCOUNT>" }, System.StringSplitOptions.RemoveEmptyEntries);
                nullCount += int.Parse(textSplited[1]);
                Debug.Log("Null: " + textSplited[1] + " NullCount: " + nullCount);

            }
            if (myRequest.text.Contains("<IDS>"))
            {
                string[] textSplited = myRequest.text.Split(new string[] { "<IDS>" }, System.StringSplitOptions.RemoveEmptyEntries);
                // <IDS> holds a JSON array; each element is cast to string and kept for the final
                // log.
                var tempList = PelvoViaNewExtensions.listFromJson(textSplited[1]);
                for (int q = 0; q < tempList.Count; q++)
                {
                    nullIden.Add((string)tempList[q]);
                }
            }
            Debug.Log("Offset:" + offest + "Time: " + (CustomUtility.GetTimeStamp() - timer));

            myRequest.Dispose();
            if (offest >= maxCount)
                break;
            
		}

        Debug.Log("NullJsons: " + PelvoViaNewExtensions.toJson(nullIden));
        Debug.Log("EndTime: " + (CustomUtility.GetTimeStamp() - startTimer));
    }
}
