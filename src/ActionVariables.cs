using System;

/// <summary>
/// One chicken action: the state it starts (name), its chance and the building type it needs.
/// Each chicken holds its own copy, as chances change per chicken.
/// </summary>
[Serializable]
public class ActionVariables
{
    public string name;
    public float chanceToHappen;
    public AIInteractionEnum objectReaquired;
}
