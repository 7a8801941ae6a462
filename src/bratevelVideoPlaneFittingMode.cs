using UnityEngine;

//视频平面拟合类型
public enum bratevelVideoPlaneFittingMode
{
    /// <summary>
    /// The values are implicit, FitHorizontally 0 and FitVertically 1, so reordering changes stored
    /// values.
    /// </summary>
    FitHorizontally,//水平拟合
    FitVertically,//垂直拟合
}
