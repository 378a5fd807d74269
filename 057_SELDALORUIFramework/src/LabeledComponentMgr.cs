using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using SELDALOR.Logger;

namespace SELDALOR.UI.Framework
{

	/// <summary>
	/// The base class for two-way data-aware label/control
	/// pairs.
	/// </summary>
	[DefaultEvent("ValueChanged")]
	public abstract class LabeledComponentMgr : Component
	{
		#region Fields
		System.ComponentModel.IContainer components;

		/// <summary>
		/// Applied to the property text for the caption, e.g. "Speed" becomes "Speed:".
		/// </summary>
		string labelTextFormat = "{0}:";

		IComponent valueCpt;
		protected IComponent captionCpt;

		Action postProcessDisplay;

		bool listensToPresenterForValueChanged = true;
		PropDescriptor propDesc;

		bool isVisible = true;

		bool isValueChangeSuppressed;
		protected object internalLock = new object();
		#endregion Fields


		#region Constructor
		public LabeledComponentMgr()
		{
			//	Required to support the Visual Studio.NET Designed
			InitializeComponent();

			NotifiesPresenterIfValueChanges = true;
		}

		public LabeledComponentMgr(IContainer container)
		{
			///
			/// Required to support the Windows.Forms Class Composition Designer
			///
			container.Add(this);

			//	Required to support the Visual Studio.NET Designed
			InitializeComponent();

			NotifiesPresenterIfValueChanges = true;
		} //*** End Constructor
		#endregion  //*** End Constructor

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				// Detaches the presenter's ValueChanged and DataRefreshed handlers so the
				// presenter stops calling into a disposed manager.
				ListensToPresenterForValueChanged = false;
				if (propDesc != null)
				{
					propDesc.ValueRangeChanged -= PropDesc_ValueRangeChanged;
				}
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion  //*** End Component Designer


		#region Properties

		#region Value/Caption Component Properties
		/// <summary>
		/// A Component used to displayed the Property's current value.
		/// </summary>
		/// <design_notes>
		/// -	Property has been explicitly declared because it requires a more specific type
		///		that the passed in value must conform to, in this case &amp;IComponent.
		/// </design_notes>
		[Category("Managed Components")]
		[Description("The value component being managed.")]
		protected virtual IComponent ValueCpt
		{
			get { return valueCpt; }
			set
			{
		        valueCpt = value;

				//	Update value range
		        UpdateValueRangeLocked();
		    }
		} //*** End Property


		/// <summary>
		/// A Label used to output this Property's caption.
		/// </summary>
		/// <design_notes>
		/// -	Property has been explicitly declared because it requires a more specific type
		///		that the passed in value must conform to, in this case &amp;IComponent.
		/// </design_notes>
		[Category("Managed Components")]
		[Description("The caption component being managed.")]
		protected virtual IComponent CaptionCpt
		{
			get { return captionCpt; }
			set
			{
		        captionCpt = value;

				//	Update text
		        UpdateLabelTextLocked();
		    }
		} //*** End Property
		#endregion  //*** End Value/Caption Cpt Properties


		#region Behavior

		[DefaultValue("{0}:")]
		[Category("Behavior")]
		[Description("A format string used to format the property text before it is written to the Label.")]
		public virtual string LabelTextFormat
		{
			get { return labelTextFormat; }
			set
			{
				labelTextFormat = value;
				UpdateLabelTextLocked();
			}
		}


		[Browsable(false)]
		public Action PostProcessDisplay
		{
			get { return postProcessDisplay; }
			set
			{
				//	Return if new value is same as old
				if (value == postProcessDisplay)
				{
					return;
				}

				postProcessDisplay = value;
				// Runs the callback once immediately when a value component already exists.
				if (postProcessDisplay != null &&
					ValueCpt != null)
				{
					postProcessDisplay();
				}
			}
		}

		/// <summary>
		/// Allows you to specify a specific ManageableProperty which will be used to provide
		/// data to and from the user interface.  This property IS NOT an auto-branch property
		/// - inherited classes must set this property internally.
		/// </summary>
		[Browsable(false)]
		public virtual PropDescriptor PropDesc
		{
			[DebuggerStepThrough]
			get { return propDesc; }
			set
			{
				//	Return if new value is same as old
				if (value == propDesc)
				{
					return;
				}
				// Runs while the old descriptor is still in place, and also when the new value is
				// null.
				VerifyProperty();

				//	Unhook old presenter
				if (propDesc != null)
				{
					// The old presenter is unhooked first so it no longer drives this manager
					// after the swap.
					propDesc.Presenter.ValueChanged -= Presenter_ValueChanged;
					propDesc.Presenter.DataRefreshed -= Presenter_DataRefreshed;
					propDesc.ValueRangeChanged -= PropDesc_ValueRangeChanged;
				}

				propDesc = value;
				
				if (propDesc != null)
				{
					//	Set controls and values
					UpdateLabelTextLocked();
			        UpdateValueRangeLocked();

					//	Subscribe to new presenter (if required)
					if (ListensToPresenterForValueChanged)
					{
						propDesc.Presenter.ValueChanged += Presenter_ValueChanged;
						propDesc.Presenter.DataRefreshed += Presenter_DataRefreshed;
					}
					propDesc.ValueRangeChanged += PropDesc_ValueRangeChanged;
				}
			}
		} //*** End Property
		
		
		/// <summary>
		/// Gets/sets whether this instance notifies its presenter directly
		/// when its value has changed.
		/// </summary>
		[Category("Behavior")]
		[Description("Indicates whether the property descriptor's presenter should be notified directly if the value changes.")]
		[DefaultValue(true)]
		public bool NotifiesPresenterIfValueChanges { get; set; }


		/// <summary>
		/// Gets/sets whether this instance listens to its presenter for
		/// when the value property has been changed externally, which is
		/// then done automatically when the ValueChanged event is raised.
		/// </summary>
		[Category("Behavior")]
		[Description("Indicates whether the manager should be notified if a ValueChanged event is raised by the presenter.")]
		[DefaultValue(true)]
		public bool ListensToPresenterForValueChanged
		{
			get { return listensToPresenterForValueChanged; }
			set
			{
				// With no presenter the change is ignored and the flag keeps its value, so turning
				// listening off before PropDesc is set has no effect and PropDesc will still
				// subscribe.
				if (value == listensToPresenterForValueChanged ||
					Presenter == null)
				{
					return;
				}

				listensToPresenterForValueChanged = value;
				if (listensToPresenterForValueChanged)
				{
					Presenter.ValueChanged += Presenter_ValueChanged;
					Presenter.DataRefreshed += Presenter_DataRefreshed;
				}
				else
				{
					Presenter.ValueChanged -= Presenter_ValueChanged;
					Presenter.DataRefreshed -= Presenter_DataRefreshed;
				}
			}
		}


		/// <summary>
		/// Property wrapper around the visible flag.
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether the Component and its Label are hidden or visible.")]
		[DefaultValue(true)]
		public virtual bool IsVisible
		{
			[DebuggerStepThrough]
			get { return isVisible; }
			set
			{
				isVisible = value;
			}
		} //*** End Property
		#endregion  //*** End Behavior


		#endregion  //*** End Properties


		#region Implementation

		/// <summary>
		/// The base runs everything on the calling thread: this returns false and BeginInvoke calls
		/// the delegate synchronously and returns null. Both are virtual, so marshalling onto
		/// another thread needs an override of both.
		/// </summary>
		protected virtual bool InvokeRequired
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Returns the Presenter of the ManageableProperty.
		/// </summary>
		[Browsable(false)]
		protected PresenterBase Presenter
		{
			[DebuggerStepThrough]
			get
			{
				return PropDesc != null ? PropDesc.Presenter : null;
			}
		}


		/// <summary>
		/// Returns the formatted text being used by the manageable property.
		/// </summary>
		protected string FormattedText
		{
			get
			{
				// Empty with no descriptor; the raw text, possibly null, when either the format or
				// the text is null.
				var formattedText = string.Empty;
				if (PropDesc != null)
				{
					//	Format the property text, if necessary
					if (LabelTextFormat != null && PropDesc.Text != null)
					{
						formattedText = string.Format(LabelTextFormat, PropDesc.Text);
					}
					else
					{
						formattedText = PropDesc.Text;
					}
				}

				return formattedText;
			}
		}


		#region Delegate Implementations
		EventHandler<ValueChangedEventArgs> valueChangedHandler;

		/// <summary>
		/// Starts at zero, so an event with sequence number zero is never applied.
		/// </summary>
		private ulong LastValueChangeSeqNum { get; set; }


		/// <summary>
		/// Delegate called to send updated Value to control.
		/// </summary>
		[Category("Property Changed")]
		[Description("Event raised when the value of the Value property changes.")]
		public event EventHandler<ValueChangedEventArgs> ValueChanged
		{
			// Lock-free add: the combined delegate is stored only if no other thread replaced the
			// handler meanwhile, otherwise it retries, so concurrent subscribers never lose each
			// other's handlers.
			add
			{
				EventHandler<ValueChangedEventArgs> current = valueChangedHandler;
				EventHandler<ValueChangedEventArgs> original;
				do
				{
					original = current;
					var combination = (EventHandler<ValueChangedEventArgs>)Delegate.Combine(original, value);
					current = Interlocked.CompareExchange(ref valueChangedHandler, combination, original);

				} while (current != original);
			}
			// Same retry loop for removal.
			remove
			{
				EventHandler<ValueChangedEventArgs> current = valueChangedHandler;
				EventHandler<ValueChangedEventArgs> original;
				do
				{
					original = current;
					var combination = (EventHandler<ValueChangedEventArgs>)Delegate.Remove(original, value);
					current = Interlocked.CompareExchange(ref valueChangedHandler, combination, original);

				} while (current != original);
			}
		}

		#region OnValueChanged
		/// <summary>
		/// PropDesc must be set when NotifiesPresenterIfValueChanges is true. The presenter is told
		/// first, with this manager as initiator, which lets Presenter_ValueChanged ignore the
		/// echo. Nothing is raised while changes are suppressed.
		/// </summary>
		protected virtual void OnValueChanged(ValueChangedEventArgs e)
		{
			if (!IsValueChangedSuppressed)
			{
				if (NotifiesPresenterIfValueChanges)
				{
					PropDesc.Presenter.ChangeValue(e.NewValue, this);
				}

				if (valueChangedHandler != null)
				{
					valueChangedHandler(this, e);
				}
			}
		}
		#endregion  //*** End OnValueChanged


		protected bool IsValueChangedSuppressed
		{
			[DebuggerStepThrough]
			get { return isValueChangeSuppressed; }
			set
			{
				// SuppressValueChange runs before the flag flips, so an override still reads the
				// old state from this property. The lock serializes it with value updates.
				lock (internalLock)
				{
					if (value == isValueChangeSuppressed)
					{
						return;
					}

					SuppressValueChange(value);
					isValueChangeSuppressed = value;
				}
			}
		} //*** End Property

		protected virtual void SuppressValueChange(bool isSuppressed)
		{
		}
		#endregion  //*** End Delegate Implementations


		#region Event Handler Implementations
		void Presenter_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			// Skips changes this manager made itself and changes to other properties of the same
			// presenter.
			if (e.Initiator != this &&
				e.NewValue.PropDesc == PropDesc)
			{
				if (InvokeRequired)
				{
					BeginInvoke(new Action<ValueChangedEventArgs>(HandleSequentialValueChanged), e);
				}
				else
				{
					HandleSequentialValueChanged(e);
				}
			}
		} //*** End Method								
		

		protected virtual void Presenter_DataRefreshed(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(() =>
				            	{
				            		UpdateLabelTextLocked();
				            		UpdateValueRangeLocked();
				            	}));
				return;
			}

            UpdateLabelTextLocked();
            UpdateValueRangeLocked();
		}


		protected virtual void PropDesc_ValueRangeChanged(object sender, EventArgs e)
		{
			//	Return if there is no value component
			if (ValueCpt == null)
			{
				return;
			}

			//	Update value range
			if (InvokeRequired)
			{
                BeginInvoke(new Action(UpdateValueRangeLocked));
                return;
            }

            UpdateValueRangeLocked();
		}
		#endregion  //*** End Event Handler Implementations
		

		protected virtual void VerifyProperty()
		{
		}


		protected virtual void HandleValueChanged(ValueChangedEventArgs e)
		{
		}


		protected virtual void UpdateValueRange()
		{
		}


		protected virtual void SetLabelText()
		{
		}



		#region BeginInvoke
		/// <summary>
		/// Provides the .Net thread-safe way of updating a control's
		/// data.
		/// </summary>
		/// <param name="method">The method to be executed in the control</param>
		/// <param name="args">Any required arguments passed to the control</param>
		protected virtual IAsyncResult BeginInvoke(Delegate method, params object[] args)
		{
		    method.DynamicInvoke(args);
		    return null;
		}
		#endregion  //*** End BeginInvoke



		#region Locked Methods
		void HandleSequentialValueChanged(ValueChangedEventArgs e)
		{
			lock (internalLock)
			{
				//	Return if the sequence number is out of order
				if (e.SequenceNumber <= LastValueChangeSeqNum)
				{
					return;
				}

				//	Update the sequence number
				LastValueChangeSeqNum = e.SequenceNumber;

				//	Handle value parameter value change
				HandleValueChanged(e);
			}
		} //*** End Method


		protected void UpdateValueRangeLocked()
		{
			lock (internalLock)
			{
				// Range hooks run only with a descriptor and a value component, never in design
				// mode, and under the same lock as value updates.
				if (PropDesc != null &&
					ValueCpt != null &&
					!DesignMode)
				{
					UpdateValueRange();
				}
			}
		}

		protected virtual void UpdateLabelTextLocked()
		{
			lock (internalLock)
			{
				// The caption hook is skipped until both the descriptor and the caption component
				// are set.
				if (PropDesc != null &&
					captionCpt != null &&
					!DesignMode)
				{
					SetLabelText();
				}
			}
		}
		#endregion  
		#region Logger
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		protected static CCWLogger Logger
		{
			get
			{
				// The logger category is always LabeledComponentMgr, whatever the subclass,
				// because the declaring type of this getter is used.
				if (logger == null)
				{
					logger =
						CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
				}
				return logger;
			}
		} //*** End Property
		static CCWLogger logger;
		#endregion  //*** End Logger
		#endregion  //*** End Methods

	} //*** End Component

} //*** End Namespace
