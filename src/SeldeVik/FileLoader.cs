using System;
using System.Collections;
using System.IO;
using UnityEngine;
using BratazoDataProvider;

namespace SeldeVik
{
	// Downloads fileUrl once into the SDK's cache folder, then calls back with the cached file's
	// path (FILENAME) or its image (TEXTURE). Nothing is called back when the download fails.
	public class FileLoader
	{
		public enum CbType { FILENAME, TEXTURE }

		public string fileUrl;

		public void run(CbType type, Func<object, object> cb)
		{
			BratazoEngine.instance.embeddingScript.StartCoroutine(load(type, cb));
		}

		IEnumerator load(CbType type, Func<object, object> cb)
		{
			string dir = Application.persistentDataPath + "/bratazo/cache";
			string path = dir + "/" + Asset.Md5Sum(fileUrl) + Path.GetExtension(new Uri(fileUrl).AbsolutePath);
			if (!File.Exists(path))
			{
				WWW www = new WWW(fileUrl);
				yield return www;
				if (www.error != null)
				{
					Logger.debug("FileLoader: " + fileUrl + ": " + www.error);
					yield break;
				}
				Directory.CreateDirectory(dir);
				File.WriteAllBytes(path, www.bytes);
			}
			if (type == CbType.FILENAME)
			{
				cb(path);
			}
			else
			{
				WWW file = new WWW("file://" + path);
				yield return file;
				cb(file.texture);
			}
		}
	}
}
