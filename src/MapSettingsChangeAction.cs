/// <summary>
/// Records a settings change as an undo/redo entry of type SettingsChange, holding the settings
/// before and after the change; both are required non-null and, with private setters, cannot be
/// replaced from outside once built.
/// </summary>
public class MapSettingsChangeAction : UndoRedoEntry
{
	private Model.Domain.MapSettingContainer newSettings;

	private Model.Domain.MapSettingContainer oldSettings;

	public Model.Domain.MapSettingContainer NewSettings
	{
		get
		{
			return newSettings;
		}
		private set
		{
			newSettings = value;
		}
	}

	public Model.Domain.MapSettingContainer OldSettings
	{
		get
		{
			return oldSettings;
		}
		private set
		{
			oldSettings = value;
		}
	}

	/// <summary>
	/// The new settings come first and the old second, so callers that pass them the other way
	/// round swap the two properties.
	/// </summary>
	public MapSettingsChangeAction(Model.Domain.MapSettingContainer newSettings, Model.Domain.MapSettingContainer oldSettings)
		: base(Model.Enums.UndoRedoActionType.SettingsChange)
	{
		if (newSettings == null)
		{
			throw new System.ArgumentNullException("newSettings");
		}
		if (oldSettings == null)
		{
			throw new System.ArgumentNullException("oldSettings");
		}
		NewSettings = newSettings;
		OldSettings = oldSettings;
	}
}
