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
            Status = ((!levelOutput) ? ETestStatus.Failed : ETestStatus.Success);
            FailCode = failCode;
        }
        else if (TestType == ETestType.Crash)
        {
            bool flag = false;
            bool[] array = new bool[ExpectedCarPositions.Count];
            if (ExpectedCarPositions.Count == level.Cars.Count)
            {
                for (int i = 0; i < level.Cars.Count; i++)
                {
                    for (int j = 0; j < ExpectedCarPositions.Count; j++)
                    {
                        if (!array[j] && level.Cars[i].LastActionPosition == ExpectedCarPositions[j])
                        {
                            array[j] = true;
                            break;
                        }
                    }
                }
                bool flag2 = true;
                for (int k = 0; k < ExpectedCarPositions.Count; k++)
                {
                    flag2 &= array[k];
                }
                flag = flag2;
            }
            if (levelOutput == ExpectedLevelOutput && ((!levelOutput && failCode == EFailCode.NormalFail) || levelOutput) && flag)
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
