/*
 * Keeps an inspector-editable list of key and AnimationCurve pairs on a component, and looks a
 * curve up by key with a linear scan.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ReferenceCollectorData
{
    public string key;
    public AnimationCurve curve;
    
    public ReferenceCollectorData(string key, AnimationCurve curve)
    {
        this.key = key;
        this.curve = curve;
    }
}

public class CurveKit: MonoBehaviour
{
    public List<ReferenceCollectorData> curves;

    /// <summary>
    /// 根据键名获取对应的AnimationCurve
    /// </summary>
    /// <param name="key">曲线的键名</param>
    /// <returns>找到的AnimationCurve，如果未找到则返回null</returns>
    public AnimationCurve GetCurve(string key)
    {
        foreach (var curveData in curves)
        {
            // Keys are compared with string equality. With duplicate keys the first match in list
            // order wins, and an unmatched key falls through to null.
            if (curveData.key == key)
            {
                return curveData.curve;
            }
        }
        
        return null;
    }
}
