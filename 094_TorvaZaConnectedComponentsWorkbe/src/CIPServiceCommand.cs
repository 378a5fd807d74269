/*
 * Describes one CIP service request as an interface of getter methods, plus a base class that
 * stores its constructor arguments and returns them unchanged. A null data argument becomes an
 * empty array, so DataToSend and Length never meet null. Subclasses can override any getter except
 * Length.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface
{
	public interface ICIPServiceCommand
	{
		string ServiceName();
		Byte ServiceCode();
		UInt16 ClassCode();
		UInt16 Instance();
		UInt16 Attribute();
		Byte[] DataToSend();
		bool IsResponseNeeded();
		ResponseCallback ResponseCallback();
	}

	public abstract class CIPServiceCommandBase : ICIPServiceCommand
	{
		protected string serviceName_;
		protected Byte serviceCode_;
		protected UInt16 classCode_;
		protected UInt16 instance_;
		protected UInt16 attribute_;
		protected Byte[] dataToSend_;
		protected ResponseCallback responseCallback_;

		public CIPServiceCommandBase(string serviceName,
				 Byte serviceCode, UInt16 classCode, UInt16 instance, UInt16 attribute,
				 Byte[] dataToSend, ResponseCallback responseCallback)
		{
			serviceName_ = serviceName;
			serviceCode_ = serviceCode;
			classCode_ = classCode;
			instance_ = instance;
			attribute_ = attribute;
			responseCallback_ = responseCallback;
			if(dataToSend == null)
			{
				dataToSend_ = new Byte[0];
			}
			else
			{
				// The caller's array is stored by reference, not copied, so later changes to it
				// alter what DataToSend returns.
				dataToSend_ = dataToSend;
			}
		}

		public virtual string ServiceName()
		{
			return serviceName_;
		}

		public virtual Byte ServiceCode()
		{
			return serviceCode_;
		}

		public virtual UInt16 ClassCode()
		{
			return classCode_;
		}

		public virtual UInt16 Instance()
		{
			return instance_;
		}

		public virtual UInt16 Attribute()
		{
			return attribute_;
		}

		public virtual Byte[] DataToSend()
		{
			return dataToSend_;
		}

		/// <summary>
		/// The stored callback has no effect on this answer; only an override returns true.
		/// </summary>
		public virtual bool IsResponseNeeded()
		{
			return false;
		}

		public virtual ResponseCallback ResponseCallback()
		{
			return responseCallback_;
		}

		/// <summary>
		/// Not virtual, and it reads the field directly, so a subclass that overrides DataToSend
		/// does not change this count.
		/// </summary>
		public Int32 Length()
		{
			return dataToSend_.Length;
		}
	}
}
