using Assets.scripts.Kernel.Common;
using UnityEngine;

public class TargetFramerate : JigsawBehaviour
{
    public int FrameRate;
    void Start()
    {
#if UNITY_EDITOR

#else
        if (Application.targetFrameRate != FrameRate)
        {
            Application.targetFrameRate = FrameRate;
        }         
#endif
    }
}
