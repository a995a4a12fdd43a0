// Stand-in for the native VelvovexCAD engine, which is not available here: its types laid out as
// the wrapper reads them and the entry points that the wrapper calls, with no renderer and no
// geometry. It keeps what it is handed, and its Raise methods call the stored callbacks as the
// engine would, so a host application or a test can act in the engine's place.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static unsafe class NativeMethods
{
	private static readonly HashSet<IntPtr> _blocks = new HashSet<IntPtr>();

	/// <summary>
	/// The interface that ConstructCADInterface built last and DestructCADInterface has not
	/// destroyed; how a host application or a test reaches the engine's parts.
	/// </summary>
	public static VelvovexCAD.CADInterface* Current;

	/// <summary>
	/// Blocks from OperatorNew that OperatorDelete has not freed.
	/// </summary>
	public static int LiveBlocks { get { return _blocks.Count; } }

	public static void* OperatorNew(ulong size)
	{
		IntPtr block = Marshal.AllocHGlobal((IntPtr)(long)size);
		_blocks.Add(block);
		return (void*)block;
	}

	public static void OperatorDelete(void* memory, ulong size)
	{
		if (memory == null)
		{
			return;
		}
		// Where the engine's heap would be corrupted, the stand-in refuses.
		if (!_blocks.Remove((IntPtr)memory))
		{
			throw new InvalidOperationException("The block was freed before or never allocated.");
		}
		Marshal.FreeHGlobal((IntPtr)memory);
	}

	public static void DeleteArray(void* memory)
	{
		OperatorDelete(memory, 0);
	}

	private static T* New<T>() where T : unmanaged
	{
		T* part = (T*)OperatorNew((ulong)sizeof(T));
		*part = default(T);
		return part;
	}

	private static VelvovexCAD.Layer* NewLayer()
	{
		VelvovexCAD.Layer* layer = New<VelvovexCAD.Layer>();
		layer->_arrows = GCHandle.ToIntPtr(GCHandle.Alloc(new List<VelvovexCAD.Arrow>()));
		return layer;
	}

	private static void DeleteLayer(VelvovexCAD.Layer* layer)
	{
		GCHandle.FromIntPtr(layer->_arrows).Free();
		OperatorDelete(layer, (ulong)sizeof(VelvovexCAD.Layer));
	}

	public static VelvovexCAD.CADInterface* ConstructCADInterface(VelvovexCAD.CADInterface* memory)
	{
		memory->Kernel = New<VelvovexCAD.GeometryEngine>();
		memory->Viewer = New<VelvovexCAD.CADViewerInterface>();
		memory->Markup = NewLayer();
		memory->Annotation = NewLayer();
		memory->General = NewLayer();
		memory->ProbeLayer = NewLayer();
		Current = memory;
		return memory;
	}

	public static void DestructCADInterface(VelvovexCAD.CADInterface* cadInterface)
	{
		OperatorDelete(cadInterface->Kernel, (ulong)sizeof(VelvovexCAD.GeometryEngine));
		Marshal.FreeHGlobal((IntPtr)cadInterface->Viewer->_appName);
		OperatorDelete(cadInterface->Viewer, (ulong)sizeof(VelvovexCAD.CADViewerInterface));
		DeleteLayer(cadInterface->Markup);
		DeleteLayer(cadInterface->Annotation);
		DeleteLayer(cadInterface->General);
		DeleteLayer(cadInterface->ProbeLayer);
		if (Current == cadInterface)
		{
			Current = null;
		}
	}

	public static VelvovexCAD.GeometryEngine* GetCADKernel(VelvovexCAD.CADInterface* cadInterface)
	{
		return cadInterface == null ? null : cadInterface->Kernel;
	}

	public static VelvovexCAD.CADViewerInterface* GetCADViewer(VelvovexCAD.CADInterface* cadInterface)
	{
		return cadInterface == null ? null : cadInterface->Viewer;
	}

	public static VelvovexCAD.Layer* GetCADMarkup(VelvovexCAD.CADInterface* cadInterface)
	{
		return cadInterface == null ? null : cadInterface->Markup;
	}

	public static VelvovexCAD.Layer* GetCADAnnotation(VelvovexCAD.CADInterface* cadInterface)
	{
		return cadInterface == null ? null : cadInterface->Annotation;
	}

	public static VelvovexCAD.Layer* GetCADGeneral(VelvovexCAD.CADInterface* cadInterface)
	{
		return cadInterface == null ? null : cadInterface->General;
	}

	public static VelvovexCAD.Layer* GetCADProbeLayer(VelvovexCAD.CADInterface* cadInterface)
	{
		return cadInterface == null ? null : cadInterface->ProbeLayer;
	}
}

namespace VelvovexCAD
{
	public unsafe struct CADInterface
	{
		public GeometryEngine* Kernel;
		public CADViewerInterface* Viewer;
		public Layer* Markup;
		public Layer* Annotation;
		public Layer* General;
		public Layer* ProbeLayer;
	}

	public unsafe struct GeometryEngine
	{
		private IntPtr _fileLoadState;
		private IntPtr _pointsFitState;

		public void SetCallbacks(IntPtr fileLoadState, IntPtr pointsFitState)
		{
			_fileLoadState = fileLoadState;
			_pointsFitState = pointsFitState;
		}

		/// <summary>
		/// One step of a file load; returns the Cancel that the wrapper wrote back.
		/// </summary>
		public bool RaiseFileLoadState(int loadState, int percentageComplete)
		{
			return RaiseFileLoadState(_fileLoadState, loadState, percentageComplete);
		}

		/// <summary>
		/// Calls a file load callback, the kernel's or the viewer's; returns the Cancel written back.
		/// </summary>
		internal static bool RaiseFileLoadState(IntPtr callback, int loadState, int percentageComplete)
		{
			bool cancel = false;
			((delegate* unmanaged[Cdecl]<int, int, bool*, void>)(void*)callback)(loadState, percentageComplete, &cancel);
			return cancel;
		}

		/// <summary>
		/// One iteration of a points fit; returns the Cancel that the wrapper wrote back.
		/// </summary>
		public bool RaisePointsFitState(int iteration, double rmsValue)
		{
			bool cancel = false;
			((delegate* unmanaged[Cdecl]<int, double, bool*, void>)(void*)_pointsFitState)(iteration, rmsValue, &cancel);
			return cancel;
		}
	}

	public unsafe struct CADViewerInterface
	{
		internal char* _appName;
		public IntPtr ParentWindow;
		private IntPtr _mouseButton;
		private IntPtr _location;
		private IntPtr _keyboard;
		private IntPtr _viewChange;
		private IntPtr _pickedPoint;
		private IntPtr _pickedShape;
		private IntPtr _dmeInterface;
		private IntPtr _fileLoadState;

		/// <summary>
		/// The viewer's own copy of the name given to Initialise.
		/// </summary>
		public string AppName { get { return _appName == null ? null : new string(_appName); } }

		public void Initialise(char* appName, IntPtr hwndParent, IntPtr mouseButton, IntPtr location, IntPtr keyboard,
			IntPtr viewChange, IntPtr pickedPoint, IntPtr pickedShape, IntPtr dmeInterface, IntPtr fileLoadState)
		{
			Marshal.FreeHGlobal((IntPtr)_appName);
			_appName = (char*)Marshal.StringToHGlobalUni(new string(appName));
			ParentWindow = hwndParent;
			_mouseButton = mouseButton;
			_location = location;
			_keyboard = keyboard;
			_viewChange = viewChange;
			_pickedPoint = pickedPoint;
			_pickedShape = pickedShape;
			_dmeInterface = dmeInterface;
			_fileLoadState = fileLoadState;
		}

		private static byte ToByte(bool value)
		{
			return value ? (byte)1 : (byte)0;
		}

		public void RaiseKeyboard(int key, int modifiers, bool pressed)
		{
			((delegate* unmanaged[Cdecl]<int, int, byte, void>)(void*)_keyboard)(key, modifiers, ToByte(pressed));
		}

		public void RaiseLocation(int xPos, int yPos)
		{
			((delegate* unmanaged[Cdecl]<int, int, void>)(void*)_location)(xPos, yPos);
		}

		/// <summary>
		/// A mouse click; returns the Handled that the wrapper wrote back.
		/// </summary>
		public int RaiseMouseButton(int xPos, int yPos, int button, bool pressed, int modifiers, int clickObject)
		{
			int handled = 0;
			((delegate* unmanaged[Cdecl]<int, int, int, byte, int, int, int*, void>)(void*)_mouseButton)(
				xPos, yPos, button, ToByte(pressed), modifiers, clickObject, &handled);
			return handled;
		}

		public void RaiseViewChange(int changeState, int changes)
		{
			((delegate* unmanaged[Cdecl]<int, int, void>)(void*)_viewChange)(changeState, changes);
		}

		public void RaisePickedPoint(float x, float y, float z, float i, float j, float k, float r, bool buttonPressed, int faceId)
		{
			((delegate* unmanaged[Cdecl]<float, float, float, float, float, float, float, byte, int, void>)(void*)_pickedPoint)(
				x, y, z, i, j, k, r, ToByte(buttonPressed), faceId);
		}

		public void RaisePickedShape(bool selected, ShapeDetails* details)
		{
			((delegate* unmanaged[Cdecl]<byte, ShapeDetails*, void>)(void*)_pickedShape)(ToByte(selected), details);
		}

		public void RaiseDMEInterface(DMEPacket_Base* packet)
		{
			((delegate* unmanaged[Cdecl]<DMEPacket_Base*, void>)(void*)_dmeInterface)(packet);
		}

		/// <summary>
		/// One step of a file load; returns the Cancel that the wrapper wrote back.
		/// </summary>
		public bool RaiseFileLoadState(int loadState, int percentageComplete)
		{
			return GeometryEngine.RaiseFileLoadState(_fileLoadState, loadState, percentageComplete);
		}
	}

	/// <summary>
	/// An arrow as a layer keeps it: three doubles a point.
	/// </summary>
	public class Arrow
	{
		public double[] Points;
		public int Colour;
		public double LineWidth;
		public int ArrowPosition;
		public double ArrowHeadSize;
		public double ArrowHeadRatio;
	}

	public unsafe struct Layer
	{
		internal IntPtr _arrows;
		private IntPtr _nodeMove;

		private List<Arrow> Arrows { get { return (List<Arrow>)GCHandle.FromIntPtr(_arrows).Target; } }

		public void SetNodeMoveCallback(IntPtr nodeMove)
		{
			_nodeMove = nodeMove;
		}

		/// <summary>
		/// A node dragged to the given place.
		/// </summary>
		public void RaiseNodeMove(float x, float y, float z)
		{
			((delegate* unmanaged[Cdecl]<float, float, float, void>)(void*)_nodeMove)(x, y, z);
		}

		/// <summary>
		/// Keeps the arrow and returns its id, counted from 1.
		/// </summary>
		public int AddArrow(double* points, int pointCount, int colour, double lineWidth, int arrowPosition,
			double arrowHeadSize, double arrowHeadRatio)
		{
			Arrow arrow = new Arrow();
			arrow.Points = new double[pointCount * 3];
			Marshal.Copy((IntPtr)points, arrow.Points, 0, arrow.Points.Length);
			arrow.Colour = colour;
			arrow.LineWidth = lineWidth;
			arrow.ArrowPosition = arrowPosition;
			arrow.ArrowHeadSize = arrowHeadSize;
			arrow.ArrowHeadRatio = arrowHeadRatio;
			Arrows.Add(arrow);
			return Arrows.Count;
		}

		public Arrow GetArrow(int id)
		{
			return Arrows[id - 1];
		}
	}

	public struct Model
	{
	}

	public unsafe struct ShapeDetails
	{
		public int Type;
		public int FaceId;
		public double Radius;
		public double Length;
		public fixed double Normal[3];
		public fixed double Origin[3];
		public fixed double Direction[3];
		public fixed double Apex[3];
		public double Angle;
		public double MaxCurv;
		public fixed double CurvDir[3];
		public fixed double PickedPoint[3];
	}

	public enum DMEPacketType
	{
		DME_UPDATESTATE,
		DME_DIALOGOPEN,
		DME_DIALOGCLOSE,
		DME_APPLICATIONCOMMAND,
		DME_XYALIGNMENT,
	}

	/// <summary>
	/// The header that every packet begins with.
	/// </summary>
	public struct DMEPacket_Base
	{
		public DMEPacketType PacketType;
		public Guid Signature;
		public uint PacketSize;
	}

	public unsafe struct DMEPacket_Update
	{
		public DMEPacket_Base Header;
		public fixed double Position[3];
		public fixed double ApproachVector[3];
		public int Buttons;
		public double MaxCurvature;
		public fixed double MaxCurvDir[3];
	}

	public struct DMEPacket_Open
	{
		public DMEPacket_Base Header;
	}

	public struct DMEPacket_Close
	{
		public DMEPacket_Base Header;
	}

	public unsafe struct DMEPacket_AppCommand
	{
		public DMEPacket_Base Header;
		public char* Command;
		public char* Args;
	}

	public unsafe struct DMEPacket_XYAlignment
	{
		public DMEPacket_Base Header;
		public int Command;
		public fixed double Origin[3];
		public fixed double XCoordinate[3];
		public fixed double YCoordinate[3];
	}
}
