/// <summary>
/// The four grid neighbours of a node (Grid.GetNeighbourInDir).
/// </summary>
public enum NeighbourDirections { Left, Right, Forward, Back }
