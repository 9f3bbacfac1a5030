/// <summary>
/// The kind of interaction a building offers chickens (Building.aiHelperTyper).
/// </summary>
public enum AIInteractionEnum { None, Nest, Perch, Bath, Chess, ArcadeCabinet, Pond, Pool, Park, JukeBox }
