/*
 * Scores a level. The Add methods accumulate Points from per-chip, per-buff, per-cloud and
 * per-zone tables indexed by enum value or count. GetCrownsCount turns Points into crowns through
 * four cumulative Bar thresholds, and Bar reads its points and crowns from a parsed JSON
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bar {
	public Bar(Dictionary<string,object> bar) {
		Points = int.Parse(bar ["points"].ToString ());
		Crowns = int.Parse(bar["crowns"].ToString());
	}

	public int Points { get; set; }
	public int Crowns { get; set; }
}

public class PointsController {

	public enum BuffsType  {
		Reverse = 0,
		Clouds = 1, 
		Shuffle = 2, 
		Undo = 3, 
		ChangeElements = 4}

	public enum CloudType {
		Ordinary = 0, 
		Angry = 1}


	public int Points { get; set; }

	public  Bar[] BarPoints = new Bar[4];

	public int levelCrowns = 0;

	public int PointsForChip { get; set; }

	public  int[] BuffsPoints = new int[5];


	public  int[] ZonesPoints = new int[4];

	public  int[] CloudsPoints = new int[2];

	public void AddForChip () {
		Points += PointsForChip;
	}

	public void AddForBuff ( BuffsType buffType ) {
		Points += BuffsPoints [(int) buffType];
	}

	public void AddForClouds ( CloudType type ) {
		Points += CloudsPoints [(int)type];
	}

	/// <summary>
	/// Counts below 2 add nothing, and the count is capped at 5, so a count of 2 uses
	/// ZonesPoints[0] and a count of 7 uses ZonesPoints[3].
	/// </summary>
	public void AddForZones ( int count ) {
		if (count >= 2) {
			if (count >= ZonesPoints.Length + 1) count = ZonesPoints.Length + 1;
			Points += ZonesPoints [count - 2];
		}
	}


	/// <summary>
	/// The thresholds are cumulative: bar points 100, 50, 50 and 100 mean the tiers need 100, 150,
	/// 200 and 300 Points. A tier whose index is below levelCrowns adds nothing, so only newly
	/// reached crowns are counted. All four BarPoints entries must be set before calling.
	/// </summary>
	public int GetCrownsCount () {

		int crownsCount = 0;

		if (Points >= BarPoints[0].Points) {
			if(levelCrowns < 1)crownsCount += BarPoints [0].Crowns;	
		}

		if (Points >= BarPoints[0].Points+BarPoints[1].Points) {
			if(levelCrowns < 2)crownsCount += BarPoints [1].Crowns;

		}

		if (Points >= BarPoints[0].Points+BarPoints[1].Points+BarPoints[2].Points) {
			if(levelCrowns < 3)crownsCount += BarPoints [2].Crowns;
		}

		if (Points >= BarPoints[0].Points+BarPoints[1].Points+BarPoints[2].Points+BarPoints[3].Points) {
			if(levelCrowns < 4)crownsCount += BarPoints [3].Crowns;
		}
		return crownsCount;
	}
}
