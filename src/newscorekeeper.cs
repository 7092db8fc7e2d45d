using UnityEngine;
using System.Collections.Generic;

public class NewScoreKeeper {
	public delegate void OnScoreUpdate(NewScore score);

	private OnScoreUpdate  onScoreUpdateFunc;

	const float mainScoreMultiplier = 1.0f;
	
	float maxSliceScore = 60000f; //20 per each star for each level (30 per pure level, 10 for that 10% sparse bonus)
	
	public float _targetPercentage;
	public int[] starScores = new int[3];
	private int guaranteedScore;	//default score you get when cutting (targetpercentage - 10%)
	
	float sliceQuantum = 0.2f; //0.2 means each slice is 20% of target percentage - in 5-sub gameplay each sub is +20% worth
	
	public float debugRatio; //DEBUG ONLY

	public struct NewScore {
		public int sliceScore, comboExtraSliceScore, comboBaseScore, bonusCatchScore, lastSliceScore, extraMoveScore;
		public int comboScore {get{return comboExtraSliceScore + comboBaseScore;}}
		public int totalScore {get{return sliceScore + comboBaseScore + comboExtraSliceScore
										+ bonusCatchScore + lastSliceScore + extraMoveScore;}}
	}
	

	private List<NewScore> scoreHistory;
	
	
	public static NewScoreKeeper current = null;

	private NewScore _score = new NewScore();
	public NewScore score {
		get {
			return _score;
		}
	}
	
	public void ReplaceInnerScore(NewScore aScore) {
		_score = aScore;
		ScoreUpdated();
	}
	
	public int numStars {
		get {
			int result = 0;
			
			int score = this.score.totalScore;
			for (int i=0; i<3; i++) {
				if (starScores[i] <= score) {
					result = i+1; //store as 1 based, not 0 based
				}
			}
			
			return result;
		}
	}
	private void ScoreUpdated() {
		if (this.onScoreUpdateFunc != null) {
			this.onScoreUpdateFunc(_score);
		}
	}
	
	public NewScoreKeeper(
		bool isNinjaMode, 
		int targetSlashCount, 
		float targetPercentage, 
		int levelNumber, 
		int? overrideBaseScore, 
		float? difficultyModifier, 
		OnScoreUpdate onScoreUpdate,
		int minStars = 1 //We need to garantee a certain number of stars so players feel the levels are possible to complete
	) {
		_targetPercentage = targetPercentage;
		
		targetSlashCount = Mathf.Clamp(targetSlashCount,5,7);

		float actualSubCount = targetSlashCount > 1 ? targetSlashCount + 1 : targetSlashCount;

		if (isNinjaMode && actualSubCount > 1) {
			actualSubCount -= 1f;
		}
		this.sliceQuantum = 1f / actualSubCount;	//edge slices count too
		
		//BEWARE: THIS SHIT HAS TO ALIGN WITH SUPERSLICER SCORE FORMULA IN MAP SCREEN WHILE SHOWING STARS
		int baseScore = 0;
		if (overrideBaseScore != null) {
			baseScore = overrideBaseScore.Value;
		}else{
			if (difficultyModifier != null){
				baseScore = (int) 
					((maxSliceScore * this.sliceQuantum + 3000f) * difficultyModifier.Value 
					* mainScoreMultiplier);
			}else{
				//Temporary Solution to overlaping easy levels - hopefully
				//they will have more fixed difficulty modifiers later on.
				float oppositeMultiplier = 1f;
				if (targetSlashCount > 5f){
					oppositeMultiplier = 1.0f; 
				}else{
					oppositeMultiplier = 1.25f;
				}

				baseScore = (int) 
					((maxSliceScore * this.sliceQuantum * oppositeMultiplier + 3000f) 
					* mainScoreMultiplier);
			}
		}
		
		starScores[0] =  baseScore;
		starScores[2] =  baseScore * 2;
		starScores[1] = (int) (starScores[2] * 0.9f);

		if (minStars == 1){
			guaranteedScore = starScores[0];
		} else if (minStars == 2){
			guaranteedScore = starScores[1];
		} else if (minStars >= 3){
			guaranteedScore = starScores[2];
		}

		current = this;
		
		this.onScoreUpdateFunc = onScoreUpdate;
	}
	
	public void AddSliceScore(float remainingPercentage, float lastCutPercent, int combo)	//cutPercentage between 0 and 1
	{
		//ADD NEW SLICE SCORE
		//lastCutPercentage, targetPercentage and maxSliceScore read from arguments
		
		//How close was I to the targetPercentage? - linear, higher targets should be harder to cut precisely to target,
		//so the losses gained for being
		//off my mark are relatively higher.
		//Percentage factor:= [0,1]
		float percentageFactor = lastCutPercent / (1f - _targetPercentage);
		percentageFactor = Mathf.Clamp01(percentageFactor);
		
		//BEWARE: THIS SHIT HAS TO ALIGN WITH SUPERSLICER SCORE FORMULA IN MAP SCREEN WHILE SHOWING STARS
		float sliceScoreForThisCut;
		
		if (percentageFactor < sliceQuantum * 1.25f) {
			sliceScoreForThisCut = percentageFactor * percentageFactor * maxSliceScore;
		}
		else {	//penalty for overshooting the mark by a big big margin
			sliceScoreForThisCut = sliceQuantum * 1.25f * percentageFactor * maxSliceScore;
		}

		int currentSubIndex = (int) Mathf.Floor(percentageFactor / sliceQuantum);

		//Extra points per each segment cut after the first.
		if (currentSubIndex > 1) {
			int extra = (int)((4000.0f * sliceQuantum) * (currentSubIndex - 1));
			sliceScoreForThisCut += extra;
		}

		this._score.sliceScore += (int) (sliceScoreForThisCut * mainScoreMultiplier);
		this._score.sliceScore += (int)(percentageFactor * guaranteedScore);

		if (lastCutPercent > 0.0025f)
		{
			//COMBO!
			int comboMultiplier = combo;


			if (combo > 0) {
				if (sliceScoreForThisCut > 0) {
					this._score.comboExtraSliceScore += (int) (sliceScoreForThisCut * (0.1f * comboMultiplier * mainScoreMultiplier));
				}

				// Last cut bonus
				this._score.comboBaseScore += (int) ((lastCutPercent / 0.0025f) * comboMultiplier * 5f * mainScoreMultiplier);	//just per lastcutpercentage
			}
			
			//How close was I to the target?
			if (remainingPercentage < this._targetPercentage && remainingPercentage >= 0 && _targetPercentage >= 0 && _targetPercentage <= 1) {
				//distanceFactor:= [0,1] - on the right side, 0 gives the most points (main 1 is Same as MainPercentageFactor) and 1 gives the least
				//Originally I was planning to have the Main distance slice score proportional to remaining%
				//to the target_percentage, but since 100% of the cut is satisfied at that point,
				// you end up with case whereby you get a full mark at an unacceptably high cut percentage
				// at lower target percentages.
				//This is against spirit of the game and exploitable. Dude needs to cut ALL THE WAY UNTIL 
				//destination, ie match towards the demands up to 50%, then (before getting into that final 10% range)
				//start matching the target_percentage with how small he leaves that final 10% remainderment.
				float finalBonusMaxPoints = 5000f;
				float halfwayDestination = _targetPercentage * 0.5f;
				float absoluteDistance = _targetPercentage - remainingPercentage;
				float distanceFactor = 0f;
				//Is this the final remainderment 10% piece?
				if (remainingPercentage <= halfwayDestination)
				{
					distanceFactor = 1f; //Yeah! Maximum
				}else
				{
					//Then it's the remainderment up to 50% from player's demand.
					distanceFactor = absoluteDistance / (this._targetPercentage - halfwayDestination);
				}

				//check to see if we are in that middle region between 50% and 10% of the target.
				//(currently) we need to push the value up a bit because if you are near halfway, you should get a good score if you hit
				//10% the next time.
				if (distanceFactor < 1f && percentageFactor > sliceQuantum) {
					distanceFactor += (percentageFactor - sliceQuantum);
				}

				distanceFactor = Mathf.Clamp01(distanceFactor);

				float maybeScore = distanceFactor * finalBonusMaxPoints;
				this._score.lastSliceScore = (int) (maybeScore * mainScoreMultiplier);
			}
		}
		
		if (remainingPercentage < _targetPercentage && _score.totalScore < guaranteedScore){	
			_score.lastSliceScore += (guaranteedScore - _score.totalScore + 10);
		} 
		
		
		ScoreUpdated();
		
		PushScoreToHistory();
	}
	
	public void AddBonusCaughtScore() {
		//BEWARE: THIS SHIT HAS TO ALIGN WITH SUPERSLICER SCORE FORMULA IN MAP SCREEN WHILE SHOWING STARS
		float scoreIncrement = 500f; 

		this._score.bonusCatchScore += (int)(scoreIncrement * mainScoreMultiplier);
		
		ScoreUpdated();
	}
	
	public void AddNinjaScoreFromExtraMoves(int totalMoves, int movesLeft) {
		//BEWARE: THIS SHIT HAS TO ALIGN WITH SUPERSLICER SCORE FORMULA IN MAP SCREEN WHILE SHOWING STARS
		float scoreIncrement = 10000f * movesLeft / totalMoves;
		
		this._score.extraMoveScore = (int)(scoreIncrement * mainScoreMultiplier);

		ScoreUpdated();
	}
	
	public void Reset() {
		_score = new NewScore();
		
		if (scoreHistory != null) {
			scoreHistory.RemoveRange(1, scoreHistory.Count-1);
		}
		
		ScoreUpdated();
	}
	
	public void EnableHistory() {
		if (scoreHistory == null) {
			scoreHistory = new List<NewScore>(10);
			scoreHistory.Add(new NewScore());
		}
	}
	
	public bool RewindOneStepInHistory() {
		//Should be only called in highscore level mode
		if (scoreHistory != null) {
			int lastIndex = scoreHistory.Count;
			if (lastIndex > 1) {	//2 or more elements in list?
				NewScore score = scoreHistory[lastIndex-2];
				
				scoreHistory.RemoveAt(lastIndex-1);
				
				ReplaceInnerScore(score);
				
				return true;
			}
		}
		
		return false;
	}
	
	private void PushScoreToHistory() {
		if (scoreHistory != null) {
			scoreHistory.Add(_score);
		}
	}

	public override string ToString() {
		return string.Format("sliceScore: {0}, comboExtraSliceScore: {1}, comboBaseScore: {2}, bonusCatchScore: {3}, extraPercentScore: {4}, extraMoveScore: {5}. totalScore: {6}",
			_score.sliceScore,_score.comboExtraSliceScore,_score.comboBaseScore,_score.bonusCatchScore,_score.lastSliceScore,_score.extraMoveScore,_score.totalScore);
	}
}
