using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Common.ViewModels
{
	/// <summary>
	/// Smallest bindable object: raises PropertyChanged for the property named (by default the caller).
	/// </summary>
	public class BindableViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
