using UnityEngine;

/// <summary>
/// this class provides the time core actions
/// you can check bossTime for clarification
/// </summary>
public class BossTimeCoreAction {
	#region public properites
	public static readonly float minSlicePercent = 0.002f;
	#endregion	// public properites



	#region private properites
	private BoundaryShape boundaryShape;
	private NewScoreKeeper scoreKeeper;
	private float originalShapeArea;
	#endregion	// private properites



	#region public methods
	public BossTimeCoreAction (BoundaryShape aBoundaryShape, NewScoreKeeper aScoreKeeper) {
		boundaryShape = aBoundaryShape;
		scoreKeeper = aScoreKeeper;
		originalShapeArea = boundaryShape.originalArea;

		// enable history
		boundaryShape.EnableHistory();
		scoreKeeper.EnableHistory();
	}

	public bool CanRewindTime () {
		return boundaryShape.IsReadyForGetBackPiece();
	}

	/// <summary>
	/// applies time power to the core by removing the lastly removed piece from the main boundary shape and fits it back into its place
	/// </summary>
	/// <returns>True, if a piece removed from the boundary shape. False if there is no removed piece.</returns>
	public bool RewindTimeForOnePiece (out float piecePercentage) {
		float prevArea = boundaryShape.currentArea;
		bool isGetBackSuccess = boundaryShape.GetBackRemovedPiece();

		if(isGetBackSuccess) {
			piecePercentage = (boundaryShape.currentArea - prevArea) / originalShapeArea;
			scoreKeeper.RewindOneStepInHistory();
		}
		else {
			piecePercentage = 0;
		}

		return isGetBackSuccess;
	}

	public bool AllPiecesAreItsPlace () {
		return boundaryShape.IsHistoryEmpty();
	}
	#endregion	// public methods
}
