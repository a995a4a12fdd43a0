/*
 * Defines the packets of one DME interface, which is known by both a numeric id and a GUID
 * signature. Each packet derives from DMEPacket_Base, whose typed constructor stamps the packet
 * type and signature. IsValid then checks a caller's id against InterfaceId and the stored
 * signature against the string constant. Five derived classes take a native struct pointer, and
 * those with fields copy strings, vectors and enum values out of it. MoveProbe and
 * SetStylusProperties only declare fields.
 */
using System;
using System.Runtime.InteropServices;


namespace Velvovex
{
public partial class DMEInterface
{
	/// <summary>
	/// It must keep the braced, hyphenated form that Guid.ToString("B") produces, or the signature
	/// comparison in IsValid fails even though the Guid constructor would still parse it.
	/// </summary>
	public const string InterfaceSignatureString = "{9df3ac20-c894-4466-aeea-8f8347034645}";
	public static readonly uint InterfaceId = 8210U;

	public enum DMEPacketType
	{
		DMEPKT_Base,
		DMEPKT_Update,
		DMEPKT_Open,
		DMEPKT_Close,
		DMEPKT_AppCmd,
		DMEPKT_MoveProbe,
		DMEPKT_XYAlignment,
		DMEPKT_SetStylusProperties,
	}
	[Flags]
	public enum ButtonStates
	{
		BUTTONSTATE_None = 0,
		BUTTONSTATE_TakePoint = (1 << 0),
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
	public partial class DMEPacket_Base
	{
		public DMEPacketType PacketType;
		// GUID for the interface
		public Guid Signature;
		public uint PacketSize;

		/// <summary>
		/// An empty packet, carrying neither a type nor a signature.
		/// </summary>
		public DMEPacket_Base()
		{
		}

		/// <summary>
		/// A packet of this interface: the type is set and the signature stamped, so that IsValid
		/// judges it by the id.
		/// </summary>
		public DMEPacket_Base(DMEPacketType packetType)
		{
			PacketType = packetType;
			Signature = new Guid(DMEInterface.InterfaceSignatureString);
		}

		/// <summary>
		/// ToString("B") gives lowercase hex in braces and the comparison ignores case, so a
		/// signature stamped from the constant passes the second test.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsValid(uint id)
		{
			// A packet is valid only when both the interface id and the signature match; a
			// mismatch on either returns false.
			// Check if we're delaing with the correct DME ("{9DF3AC20-C894-4466-AEEA-8F8347034645}")
			if (id != DMEInterface.InterfaceId)
			{
				return false;
			}
			// Make sure the packet is for the correct interface
			if (string.Compare(Signature.ToString("B"), DMEInterface.InterfaceSignatureString, true) != 0)
			{
				return false;
			}
			return true;
		}
	}


	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4, Size = 1)]
	public class DMEPacket_Open : DMEPacket_Base
	{
		/// <summary>
		/// Nothing is read from the native packet; only the type and signature are set.
		/// </summary>
		public unsafe DMEPacket_Open(VelvovexCAD.DMEPacket_Open* native)
			: base(DMEPacketType.DMEPKT_Open)
		{
		}
	}


	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4, Size = 1)]
	public class DMEPacket_Close : DMEPacket_Base
	{
		public unsafe DMEPacket_Close(VelvovexCAD.DMEPacket_Close* native)
			: base(DMEPacketType.DMEPKT_Close)
		{
		}
	}


	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
	public class DMEPacket_AppCommand : DMEPacket_Base
	{
		public string Command;
		public string Args;

		public unsafe DMEPacket_AppCommand(VelvovexCAD.DMEPacket_AppCommand* native)
			: base(DMEPacketType.DMEPKT_AppCmd)
		{
			Command = new string(native->Command);
			Args = new string(native->Args);
		}
	}


	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
	public class DMEPacket_MoveProbe : DMEPacket_Base
	{
		/// <summary>
		/// There is no native-pointer constructor, so PacketType and Signature stay at their
		/// defaults unless whoever builds the packet assigns them.
		/// </summary>
		public double X, Y, Z;
	}


	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
	public class DMEPacket_SetStylusProperties : DMEPacket_Base
	{
		public double Diameter;
		public double Length;
		public double DirectionX;
		public double DirectionY;
		public double DirectionZ;
	}


	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
	public class DMEPacket_Update : DMEPacket_Base
	{
		public double[] Position;
		public double[] ApproachVector;
		public ButtonStates Buttons;
		public double MaxCurvature;
		public double[] MaxCurvDir;

		public unsafe DMEPacket_Update(VelvovexCAD.DMEPacket_Update* native)
			: base(DMEPacketType.DMEPKT_Update)
		{
			Position = NativeVector.ToArray(native->Position);
			ApproachVector = NativeVector.ToArray(native->ApproachVector);
			// The raw bits are kept, so any bits beyond TakePoint survive the cast as unnamed
			// flags; test with a mask rather than with equality.
			Buttons = (ButtonStates)native->Buttons;
			MaxCurvature = native->MaxCurvature;
			MaxCurvDir = NativeVector.ToArray(native->MaxCurvDir);
		}
	};


	/// <summary>
	/// Values are cast straight from the native integer in the XYAlignment constructor, so the
	/// order Begin=0, New=1, Abort=2 has to match native code. An unknown value is kept without an
	/// error.
	/// </summary>
	public enum XYAlignmentCommand
	{
		XYAlignment_Begin,
		XYAlignment_New,
		XYAlignment_Abort,
	};
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
	public class DMEPacket_XYAlignment : DMEPacket_Base
	{
		public XYAlignmentCommand Command;
		public double[] Origin;
		public double[] XCoordinate;
		public double[] YCoordinate;

		public unsafe DMEPacket_XYAlignment(VelvovexCAD.DMEPacket_XYAlignment* native)
			: base(DMEPacketType.DMEPKT_XYAlignment)
		{
			Command = (XYAlignmentCommand)native->Command;
			Origin = NativeVector.ToArray(native->Origin);
			XCoordinate = NativeVector.ToArray(native->XCoordinate);
			YCoordinate = NativeVector.ToArray(native->YCoordinate);
		}
	};
}
}
