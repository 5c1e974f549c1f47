/*
 * A bindable notice with a title, a description and two visibility flags. Each setter stores its
 * value and raises PropertyChanged with its own property name.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace FenmeVex.ViewModel
{
	public class GroupConfenrenceInfo : INotifyPropertyChanged
	{
		private String title;
		private String discrib;
		private Visibility iknownVisib = Visibility.Visible;
		/// <summary>
		/// Starts as Visible too, since Visibility.Visible is the enum's zero default.
		/// </summary>
		private Visibility allVisibility;

		public event PropertyChangedEventHandler PropertyChanged;

		public String notifyTitle
		{
			set
			{
				title = value;
				if (PropertyChanged != null)
				{
					// Event names match the property names exactly, including lowercase
					// notifyTitle and discription, because bindings look them up by this text.
					PropertyChanged(this, new PropertyChangedEventArgs("notifyTitle"));
				}
			}
			get { return title; }
		}

		public String discription
		{
			set
			{
				discrib = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("discription"));
				}
			}
			get { return discrib; }
		}

		public Visibility IKnownVisibility
		{
			set
			{
				iknownVisib = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("IKnownVisibility"));
				}
			}
			get { return iknownVisib; }
		}

		public Visibility EndGroupdiscussVisibility
		{
			set
			{
				allVisibility = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("EndGroupdiscussVisibility"));
				}
			}
			get { return allVisibility; }
		}
	}
}
