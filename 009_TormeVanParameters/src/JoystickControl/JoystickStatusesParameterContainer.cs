/*
 * Exposes a device's joystick status readings as properties that a UI can bind to. The constructor
 * registers one JoystickStatusesParameter with the base container at low polling priority, sets
 * RequestUpdate and listens for that parameter's ValueUpdated event. Each update copies the
 * parameter's RawReadings into the properties. Their private setters raise PropertyChanged only
 * when a value actually differs.
 */
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Farm;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TormeVan.Parameters.JoystickControl
{
    public class JoystickStatusesParameterContainer : ParameterContainer, IJoystickStatusesParameter
    {

		//members for public properties
		private bool _joystickError;
		/// <summary>
		/// Until the first update, these backing fields keep their defaults: false, 0.0 and the
		/// default ButtonState.
		/// </summary>
		private bool _appJoystickConnected;
		private double _xAxis;
		private double _yAxis;
		private ButtonState _buttonAState;
		private ButtonState _buttonBState;
		private ButtonState _buttonCState;
		private ButtonState _buttonDState;
		private ButtonState _buttonEState;
		private ButtonState _buttonFState;

		#region constructors

		/// <summary>
		/// The handler is attached after the parameter joins the Parameters list, so it sees every
		/// update that the parameter reports afterwards.
		/// </summary>
		public JoystickStatusesParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, JoystickStatusesParameter joystickStatusesParameter) : base(device, deviceConnection, PollingPriority.Low)
		{

			_joystickStatusesParameter = joystickStatusesParameter;

			//Add parameter to container list
			this.Parameters.Add(_joystickStatusesParameter);

			//Sub value updated event to the multiple values parameter
			_joystickStatusesParameter.ValueUpdated += _joystickStatusesParameter_ValueUpdated;
			RequestUpdate = true;
			ContainerType = ContainerId.JoystickStatuses;
		}

		#endregion //constructors

		#region private methods

		/// <summary>
		/// Both the sender and the uint argument go unused. All values come from RawReadings.
		/// Because every setter compares before it stores, only changed values notify. For example,
		/// if only the X axis moves from 0 to 12, a single PropertyChanged for XAxis fires.
		/// </summary>
		private void _joystickStatusesParameter_ValueUpdated(object? sender, uint e)
		{
			//read the raw readings set by xmodem
			JoystickStatusesRawReadings joystickStatuses = _joystickStatusesParameter.RawReadings;

			//Map the raw joystick status values to their public variables so they can be bound in ui and raise the property changed
			//Convert raw bool value 
			JoystickError = Convert.ToBoolean(joystickStatuses.JoystickError);
			AppJoystickConnected = Convert.ToBoolean(joystickStatuses.AppJoystickConnected);

			//map axes values as doubles
			XAxis = Convert.ToDouble(joystickStatuses.XAxis);
			YAxis = Convert.ToDouble(joystickStatuses.YAxis);

            //map button status values as Button state enum
            ButtonAState = joystickStatuses.ButtonAState;
			ButtonBState = joystickStatuses.ButtonBState;
			ButtonCState = joystickStatuses.ButtonCState;
			ButtonDState = joystickStatuses.ButtonDState;
			ButtonEState = joystickStatuses.ButtonEState;
			ButtonFState = joystickStatuses.ButtonFState;
        }

		#endregion //private methods

		#region public properties

		//define actual public properties returning desired types like, double, string, etc.
		//do not bind with the parameters directly

		//define properties with backing fields so we can manage when to raise notify.
		public bool JoystickError
		{
			get
			{
				return _joystickError;
			}
			private set
			{
				// This equality guard keeps identical repeated readings from raising a
				// notification on every poll.
				if (_joystickError != value)
				{
					_joystickError = value;
					RaisePropertyChanged();
				}
			}
		}

		public bool AppJoystickConnected
		{
			get
			{
				return _appJoystickConnected;
			}
			private set
			{
				if (_appJoystickConnected != value)
				{
					_appJoystickConnected = value;
					RaisePropertyChanged();
				}
			}
		}

		public double XAxis
		{
			get
			{
				return _xAxis;
			}
			private set
			{
				// Doubles are compared exactly here, so any change in the raw reading, however
				// small, notifies.
				if (_xAxis != value)
				{
					_xAxis = value;
					RaisePropertyChanged();
				}
			}
		}

		public double YAxis
		{
			get
			{
				return _yAxis;
			}
			private set
			{
				if (_yAxis != value)
				{
					_yAxis = value;
					RaisePropertyChanged();
				}
			}
		}

		public ButtonState ButtonAState
		{
			get
			{
				return _buttonAState;
			}
			private set
			{
				if (_buttonAState != value)
				{
					_buttonAState = value;
					RaisePropertyChanged();
				}
			}
		}

		public ButtonState ButtonBState
		{
			get
			{
				return _buttonBState;
			}
			private set
			{
				if (_buttonBState != value)
				{
					_buttonBState = value;
					RaisePropertyChanged();
				}
			}
		}

		public ButtonState ButtonCState
		{
			get
			{
				return _buttonCState;
			}
			private set
			{
				if (_buttonCState != value)
				{
					_buttonCState = value;
					RaisePropertyChanged();
				}
			}
		}

		public ButtonState ButtonDState
		{
			get
			{
				return _buttonDState;
			}
			private set
			{
				if (_buttonDState != value)
				{
					_buttonDState = value;
					RaisePropertyChanged();
				}
			}
		}
		public ButtonState ButtonEState
		{
			get
			{
				return _buttonEState;
			}
			private set
			{
				if (_buttonEState != value)
				{
					_buttonEState = value;
					RaisePropertyChanged();
				}
			}
		}

		public ButtonState ButtonFState
		{
			get
			{
				return _buttonFState;
			}
			private set
			{
				if (_buttonFState != value)
				{
					_buttonFState = value;
					RaisePropertyChanged();
				}
			}
		}

		#endregion

		#region event declarations

		#region INotifyPropertyChanged support

		/// <summary>
		/// Bindings subscribe to this event. It is declared in this class and raised only through
		/// RaisePropertyChanged.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the name of the calling property. A call from the XAxis
		/// setter, for example, reports "XAxis".
		/// </summary>
		protected void RaisePropertyChanged([CallerMemberName] String? propertyName = null)
		{
			// The null-conditional call makes raising the event a no-op when nothing has
			// subscribed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion //INotifyPropertyChanged support

		#endregion //event declarations

		#region fields

		/// <summary>
		/// This field is set once in the constructor and read on each update to obtain the current
		/// RawReadings.
		/// </summary>
		private JoystickStatusesParameter _joystickStatusesParameter;

		#endregion

	}
}
