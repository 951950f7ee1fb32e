/*
 * Fetches one file of a content package as text from the engine's server and hands the caller a
 * success or failure result; Md5Sum gives the lower-case hex MD5 digest of UTF-8 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using SeldeVik;
using UnityEngine;

namespace BratazoDataProvider
{
	// Files of content packages, fetched from the SDK backend.
	public static class AssetCache
	{
		public static void getAssetFromPackage(Package p, string path, Func<KarmaDataResult<object>, object> cb)
		{
			// The path is appended unescaped: package p1 with path a/b.txt gives
			// <server>/assets/p1/a/b.txt.
			string url = BratazoEngine.instance.BratazoServer + "/assets/" + p.packageId + "/" + path;
			BratazoEngine.instance.server.GetRaw(url, (WWW www) =>
			{
				if (www.error == null)
				{
					cb(new KarmaDataResult<object>("success", null, www.text));
				}
				else
				{
					KarmaDataResult<object> res = new KarmaDataResult<object>("fail", null, null);
					res.reason = www.error;
					cb(res);
				}
				return null;
			});
		}
	}

	public static class Asset
	{
		public static string Md5Sum(string s)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(s));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}
	}
}
