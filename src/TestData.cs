/*
 * Grades one automated level test against a finished run by writing Status and FailCode from the
 * level's success flag, its fail code and the level's cars. NoCrash tests pass whenever the level
 * succeeded. Crash tests also need the run to match ExpectedLevelOutput and every car's last
 * action position to match an expected position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TestData
{
	public ETestType TestType;

	public bool ExpectedLevelOutput = true;

	public string Comment;

	public ETestStatus Status = ETestStatus.NotRan;

	public EFailCode FailCode;

	public List<Vector2> ExpectedCarPositions = new List<Vector2>();
    
	public void DetermineOutput(bool levelOutput, EFailCode failCode, Level level)
	{
		if (TestType == ETestType.NoCrash)
        {
            Status = levelOutput ? ETestStatus.Success : ETestStatus.Failed;
            FailCode = failCode;
        }
        else if (TestType == ETestType.Crash)
        {
            // Stays false when the car count differs from the expected count, so such a Crash test
            // always fails.
            bool allPositionsMatched = false;
            bool[] positionMatched = new bool[ExpectedCarPositions.Count];
            if (ExpectedCarPositions.Count == level.Cars.Count)
            {
                for (int i = 0; i < level.Cars.Count; i++)
                {
                    for (int j = 0; j < ExpectedCarPositions.Count; j++)
                    {
                        // Each expected position can be claimed by one car only, so two cars at
                        // (1, 2) need (1, 2) listed twice.
                        if (!positionMatched[j] && level.Cars[i].LastActionPosition == ExpectedCarPositions[j])
                        {
                            positionMatched[j] = true;
                            break;
                        }
                    }
                }
                allPositionsMatched = true;
                for (int k = 0; k < ExpectedCarPositions.Count; k++)
                {
                    allPositionsMatched &= positionMatched[k];
                }
            }
            // A failed run passes only when it was expected to fail and its code is NormalFail.
            if (levelOutput == ExpectedLevelOutput && ((!levelOutput && failCode == EFailCode.NormalFail) || levelOutput) && allPositionsMatched)
            {
                Status = ETestStatus.Success;
            }
            else
            {
                Status = ETestStatus.Failed;
            }
            FailCode = failCode;
        }
	}
}
