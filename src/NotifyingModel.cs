/// <summary>
/// Base for models that report property changes: NotifyPropertiesChanged fills in the calling
/// member's name and forwards it to RaisePropertyChanged, which raises PropertyChanged only when a
/// handler is attached.
/// </summary>
public abstract class NotifyingModel : System.ComponentModel.INotifyPropertyChanged
{
	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
	public void RaisePropertyChanged(string propertyName)
	{
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
	public void NotifyPropertiesChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
	{
		RaisePropertyChanged(propertyName);
	}
}
