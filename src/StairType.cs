/*
 * Stair direction, up or down; an unassigned value defaults to UpStair.
 */
using QFramework;
using UnityEngine;

public enum StairType
{
    UpStair,
    DownStair,
}
