/*
 * The current player (RootSingleton.CurrentPlayer): identity, match-score record, lifetime
 * statistics, rank, experience, coins and the equipped ball. Rank, experience, coins and the ball
 * live in the save and are read from it on each call, so a save loaded from the server is seen at
 * once. Keys: "PlayerRank" (starts at 1), "PlayerRankNameIndex" (the rank's title, kept for other
 * players' leaderboards), "PlayerExp" (experience within the rank), "PlayerCoins" (starts at 0),
 * "PlayerBallMaterial". A player without a save gets those defaults and "StartIntroLevel" on, so
 * the intro level comes first. Every change of coins is saved and announced with PM_PLAYER_INFO.
 * When the server's copy of the save is loaded, the statistics are read again from it and the
 * new values announced; the identity of the running session is kept.
 */
using System.Collections.Generic;
using SerializableData;
using UnityEngine;
using VP_Player_Info;

public class Player
{
	/// <summary>
	/// Experience one rank needs is this many points times the rank.
	/// </summary>
	private const int myExpPerRank = 1000;

	/// <summary>
	/// Ranks share a title in groups of this size; the last title is kept above the last group.
	/// </summary>
	private const int myRanksPerRankName = 5;
	private const int myNrOfRankNames = 10;

	public User myUser;
	public PlayerAverage myAverage;
	public PlayerStatistics myStatistics;

	/// <summary>
	/// Rewards unlocked by reaching a rank: balls in the shop.
	/// </summary>
	public List<BonusReward> myBonusRewards = new List<BonusReward>
	{
		new BonusReward { myRewardType = RewardType.RT_BALL, myBallBrand = BallBrands.AVIAN, myBall = Balls.AVIAN_VOLLEY, myLevel = 3 },
		new BonusReward { myRewardType = RewardType.RT_BALL, myBallBrand = BallBrands.CLASSICA, myBall = Balls.CLASSICA_GERMANY, myLevel = 5 },
	};

	public Player()
	{
		myUser = new User();
		myUser.Load();
		myAverage = new PlayerAverage();
		WriteNewPlayerDefaults();
		myStatistics = new PlayerStatistics();
		myStatistics.Init();
		myStatistics.Start();
		NordeRen.UserPrefs.ServerDataLoaded += OnServerDataLoaded;
	}

	private void OnServerDataLoaded()
	{
		myStatistics.Load();
		SendOutNewInfo();
	}

	/// <summary>
	/// The material name of the equipped ball (set by the ball shop).
	/// </summary>
	public string myCurrentBallMaterial
	{
		get { return NordeRen.UserPrefs.GetString("PlayerBallMaterial", string.Empty); }
		set { NordeRen.UserPrefs.SetString("PlayerBallMaterial", value); }
	}

	public string GetName()
	{
		return myUser.UserName;
	}

	public int GetRank()
	{
		return NordeRen.UserPrefs.GetInt("PlayerRank", 1);
	}

	/// <summary>
	/// How many times the player has ranked up: the rank above the first.
	/// </summary>
	public int GetRankUpCount()
	{
		return Mathf.Max(GetRank() - 1, 0);
	}

	public int GetExp()
	{
		return NordeRen.UserPrefs.GetInt("PlayerExp", 0);
	}

	public int GetMaxExpFromRank()
	{
		return myExpPerRank * Mathf.Max(GetRank(), 1);
	}

	/// <summary>
	/// The localized title of the player's rank.
	/// </summary>
	public string GetRankName()
	{
		return GetRankName(GetRankNameIndex());
	}

	/// <summary>
	/// The localized title with the given index (as other players' saves carry it).
	/// </summary>
	public string GetRankName(int aRankNameIndex)
	{
		int index = Mathf.Min(Mathf.Max(aRankNameIndex, 0), myNrOfRankNames - 1);
		return Language.Get("RANK_NAME_" + index);
	}

	private int GetRankNameIndex()
	{
		int index = (Mathf.Max(GetRank(), 1) - 1) / myRanksPerRankName;
		return Mathf.Min(index, myNrOfRankNames - 1);
	}

	public int GetCurrentCoinAmount()
	{
		return NordeRen.UserPrefs.GetInt("PlayerCoins", 0);
	}

	/// <summary>
	/// Pays the amount if the player has that many coins: true and the coins are taken; false and
	/// nothing changes otherwise (also for a negative amount).
	/// </summary>
	public bool RequestCoinTransaction(int anAmount)
	{
		int coins = GetCurrentCoinAmount();
		if (anAmount < 0 || anAmount > coins)
		{
			CustomUtility.Log("Player: coin transaction of " + anAmount + " refused, coins: " + coins);
			return false;
		}
		SetCoins(coins - anAmount);
		return true;
	}

	/// <summary>
	/// Adds coins. Coins won (the default) also count as winnings in the statistics; gifts,
	/// rewards and refunds pass false.
	/// </summary>
	public void AddCoins(int anAmount, bool anIsWinnings = true)
	{
		SetCoins(GetCurrentCoinAmount() + anAmount);
		if (anIsWinnings)
		{
			myStatistics.AddWinnings(anAmount);
		}
	}

	private void SetCoins(int aCoins)
	{
		NordeRen.UserPrefs.SetInt("PlayerCoins", aCoins);
		NordeRen.UserPrefs.Save();
		SendOutNewInfo();
	}

	/// <summary>
	/// Sends PM_PLAYER_INFO with the player's current coins, rank, identity and experience.
	/// </summary>
	public void SendOutNewInfo()
	{
		PlayerInfo info = new PlayerInfo();
		info.myCoins = GetCurrentCoinAmount();
		info.myRank = GetRank();
		info.myRankName = GetRankName();
		info.myUser = myUser;
		info.myExp = GetExp();
		info.myMaxExp = GetMaxExpFromRank();
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_PLAYER_INFO, info);
	}

	/// <summary>
	/// Back to a new player's progress: first rank, no experience, no coins, statistics cleared.
	/// Saved and announced.
	/// </summary>
	public void ResetProgress()
	{
		NordeRen.UserPrefs.SetInt("PlayerRank", 1);
		NordeRen.UserPrefs.SetInt("PlayerRankNameIndex", GetRankNameIndex());
		NordeRen.UserPrefs.SetInt("PlayerExp", 0);
		myStatistics.Reset();
		SetCoins(0);
	}

	/// <summary>
	/// Gives a save without progress keys the new player's values, and a save without an
	/// identity this player's identity, then saves.
	/// </summary>
	private void WriteNewPlayerDefaults()
	{
		if (!NordeRen.UserPrefs.HasKey("PlayerRank"))
		{
			NordeRen.UserPrefs.SetInt("PlayerRank", 1);
		}
		NordeRen.UserPrefs.SetInt("PlayerRankNameIndex", GetRankNameIndex());
		if (!NordeRen.UserPrefs.HasKey("PlayerExp"))
		{
			NordeRen.UserPrefs.SetInt("PlayerExp", 0);
		}
		if (!NordeRen.UserPrefs.HasKey("PlayerCoins"))
		{
			NordeRen.UserPrefs.SetInt("PlayerCoins", 0);
		}
		if (!NordeRen.UserPrefs.HasKey("StartIntroLevel"))
		{
			NordeRen.UserPrefs.SetBool("StartIntroLevel", true);
		}
		if (!NordeRen.UserPrefs.HasKey("PlayerID"))
		{
			// User.Save also saves the whole save.
			myUser.Save();
		}
		else
		{
			NordeRen.UserPrefs.Save();
		}
	}
}
