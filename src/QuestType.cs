/// <summary>
/// Lists the kinds of goal a quest can have.
/// </summary>
public enum QuestType { Talk, Collect, Reach, Defeat, UseItem }
