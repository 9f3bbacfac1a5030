/// <summary>
/// The stat a training race trains.
/// </summary>
public enum TrainingType { Running, Jumping }
