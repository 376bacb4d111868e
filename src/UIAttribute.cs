/*
 * Marks a UIBase type with a prefab path and a UILayer; UIManager uses a default path when Name is
 * empty.
 */
using System;

public class UIAttribute : System.Attribute
{
    public string Name
    {
        get;
        private set;
    }

    public UILayer Layer
    {
        get;
        private set;
    }

    public UIAttribute(string name = "", UILayer layer = UILayer.Normal)
    {
        Name = name;
        Layer = layer;
    }
}
