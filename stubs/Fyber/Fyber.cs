// Stand-in for the Fyber ads plug-in: requests are filled at once and the ad "plays" over the next frames; a setting answers "no fill".
using System;
using UnityEngine;

namespace FyberPlugin
{
    // What the stand-in answers; the example and the tests set these.
    public static class FyberSettings
    {
        // Requests answer AdNotAvailable.
        public static bool noFill;
        // Non-null: requests answer RequestFail with this description.
        public static string requestError;
        // False: a started ad is closed before its end (message "CLOSE_ABORTED", no currency).
        public static bool watchToEnd = true;
        // The DeltaOfCoins that a fully watched rewarded video with a currency request reports.
        public static double coinsPerVideo = 15;
        public static string appId, securityToken;
        public static int adsStarted;

        public static void Reset()
        {
            noFill = false;
            requestError = null;
            watchToEnd = true;
            coinsPerVideo = 15;
            appId = securityToken = null;
            adsStarted = 0;
        }
    }

    public enum AdFormat { INTERSTITIAL, OFFERWALL, REWARDED_VIDEO }
    public enum AdStatus { OK }
    public enum VirtualCurrencyErrorType { ERROR_INVALID_RESPONSE }

    public class Settings { }

    public class Fyber
    {
        string appId, token;
        public static Fyber With(string appId) { return new Fyber { appId = appId }; }
        public Fyber WithSecurityToken(string token) { this.token = token; return this; }
        public Settings Start()
        {
            FyberSettings.appId = appId;
            FyberSettings.securityToken = token;
            return new Settings();
        }
    }

    public static class FyberLogger
    {
        /// <summary>
        /// This stub ignores the flag and logs nothing; in the Fyber plug-in it turns the SDK's log
        /// output on or off.
        /// </summary>
        public static void EnableLogging(bool enable) { }
    }

    public static class FyberCallback
    {
        public static event Action<Ad> AdAvailable;
        public static event Action<AdFormat> AdNotAvailable;
        public static event Action<RequestError> RequestFail;
        public static event Action<Ad> AdStarted;
        public static event Action<AdResult> AdFinished;
        public static event Action<VirtualCurrencyResponse> VirtualCurrencySuccess;
        public static event Action<VirtualCurrencyErrorResponse> VirtualCurrencyError;
        public static event Action<string> NativeError;

        // Answers a request on the next frame: filled, not filled, or failed.
        internal static void Answer(AdFormat format, VirtualCurrencyRequester currency)
        {
            EngineHost.Post(() =>
            {
                if (FyberSettings.requestError != null)
                {
                    if (RequestFail != null) RequestFail(new RequestError { Description = FyberSettings.requestError });
                }
                else if (FyberSettings.noFill)
                {
                    if (AdNotAvailable != null) AdNotAvailable(format);
                }
                else if (AdAvailable != null) AdAvailable(new Ad(format, currency));
            });
        }

        // Plays an ad: AdStarted next frame, AdFinished the frame after, then the currency answer.
        internal static void Play(Ad ad)
        {
            FyberSettings.adsStarted++;
            bool toEnd = FyberSettings.watchToEnd;
            EngineHost.Post(() =>
            {
                if (AdStarted != null) AdStarted(ad);
                EngineHost.Post(() =>
                {
                    var result = new AdResult { AdFormat = ad.AdFormat, Status = AdStatus.OK, Message = toEnd ? "CLOSE_FINISHED" : "CLOSE_ABORTED" };
                    if (AdFinished != null) AdFinished(result);
                    if (!toEnd || ad.currency == null) return;
                    EngineHost.Post(() =>
                    {
                        var response = new VirtualCurrencyResponse
                        {
                            DeltaOfCoins = FyberSettings.coinsPerVideo,
                            CurrencyId = ad.currency.currencyId,
                            CurrencyName = ad.currency.currencyId,
                            LatestTransactionId = "local-transaction-" + FyberSettings.adsStarted,
                        };
                        if (VirtualCurrencySuccess != null) VirtualCurrencySuccess(response);
                    });
                });
            });
        }
    }

    public class Ad
    {
        internal readonly VirtualCurrencyRequester currency;
        internal Ad(AdFormat format, VirtualCurrencyRequester currency) { AdFormat = format; this.currency = currency; }
        public AdFormat AdFormat { get; private set; }
        public void Start() { FyberCallback.Play(this); }
    }

    public class AdResult
    {
        public AdFormat AdFormat { get; internal set; }
        public AdStatus Status { get; internal set; }
        public string Message { get; internal set; }
    }

    public class RequestError
    {
        public string Description { get; internal set; }
    }

    public class InterstitialRequester
    {
        public static InterstitialRequester Create() { return new InterstitialRequester(); }
        public void Request() { FyberCallback.Answer(AdFormat.INTERSTITIAL, null); }
    }

    public class RewardedVideoRequester
    {
        VirtualCurrencyRequester currency;
        public static RewardedVideoRequester Create() { return new RewardedVideoRequester(); }
        /// <summary>
        /// This stub ignores the flag; in Fyber it decides whether the user is shown a notification
        /// when the video completes.
        /// </summary>
        public RewardedVideoRequester NotifyUserOnCompletion(bool notify) { return this; }
        public RewardedVideoRequester WithVirtualCurrencyRequester(VirtualCurrencyRequester requester) { currency = requester; return this; }
        public void Request() { FyberCallback.Answer(AdFormat.REWARDED_VIDEO, currency); }
    }

    public class VirtualCurrencyRequester
    {
        internal string currencyId;
        public static VirtualCurrencyRequester Create() { return new VirtualCurrencyRequester(); }
        /// <summary>
        /// This stub ignores the flag; in Fyber it decides whether the user is shown a notification
        /// when coins are rewarded.
        /// </summary>
        public VirtualCurrencyRequester NotifyUserOnReward(bool notify) { return this; }
        public VirtualCurrencyRequester ForCurrencyId(string id) { currencyId = id; return this; }
    }

    public class VirtualCurrencyResponse
    {
        public double DeltaOfCoins { get; internal set; }
        public string CurrencyId { get; internal set; }
        public string CurrencyName { get; internal set; }
        public string LatestTransactionId { get; internal set; }
    }

    public class VirtualCurrencyErrorResponse
    {
        public VirtualCurrencyErrorType Type { get; internal set; }
        public string Code { get; internal set; }
        public string Message { get; internal set; }
    }
}
