/*
 * Stores the best star count and score for a level; Change can only raise each value.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelProgressData
{
    private int _stars;
    private int _score;
    
    public LevelProgressData(int aStars, int aScore)
    {
        _stars = aStars;
        _score = aScore;
    }

    public int stars
    {
        get
        {
            return _stars;
        }
    }

    public int score
    {
        get
        {
            return _score;
        }
    }
    
    /// <summary>
    /// Negative inputs count as 0 and each value is raised on its own: with 2 stars and 500 stored,
    /// Change(3, 300) gives 3 stars and 500.
    /// </summary>
    public void Change(int aStar, int aScore)
    {
        if (aScore < 0)
        {
            aScore = 0;
        }
        
        if (aStar < 0)
        {
            aStar = 0;
        }

        if (_score < aScore)
        {
            _score = aScore;
        }
        
        if (_stars < aStar)
        {
            _stars = aStar;
        }
    }
}
