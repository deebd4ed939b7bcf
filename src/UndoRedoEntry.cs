/// <summary>
/// Base for undo and redo records: the constructor fixes each entry's action type and its creation
/// time, taken from the local clock, and neither can change afterwards.
/// </summary>
public abstract class UndoRedoEntry
{
	private Model.Enums.UndoRedoActionType actionType;
	private System.DateTime timestamp;
	public Model.Enums.UndoRedoActionType ActionType
	{
		get
		{
			return this.actionType;
		}
		private set
		{
			this.actionType = value;
		}
	}
	public System.DateTime Timestamp
	{
		get
		{
			return this.timestamp;
		}
		private set
		{
			this.timestamp = value;
		}
	}
	public UndoRedoEntry(Model.Enums.UndoRedoActionType actionType)
	{
		this.ActionType = actionType;
		this.Timestamp = System.DateTime.Now;
	}
}
