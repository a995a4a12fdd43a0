/*
 * Wraps a native markup layer. Arrows are added by pinning managed coordinates and passing them
 * with the colour as an ARGB int and the position as an int, and native code returns the arrow's
 * id. Node moves come back through a callback registered in the constructor, which raises
 * NodeMoveEvent. Dispose only drops the pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Velvovex
{

public partial class CADLayer : IDisposable
{
#pragma warning disable 1591 // disable warnings for undocumented types
	// Member delegate types
	public delegate void NodeMoveDelegate(float x, float y, float z);
#pragma warning restore 1591 // invoke warnings for undocumented types

	private NodeMoveDelegate _nodeMoveEventDelegate;
	private unsafe VelvovexCAD.Layer* _nativeMarkup;

	public unsafe CADLayer(VelvovexCAD.Layer* nativeMarkup)
	{
		_nativeMarkup = nativeMarkup;
		// The field keeps the delegate alive for as long as the native layer may call it.
		_nodeMoveEventDelegate = new NodeMoveDelegate(raise_NodeMoveEvent);
		// A null layer is accepted, but then no callback is registered, so native code can't raise
		// NodeMoveEvent through this object.
		if (nativeMarkup != null)
		{
			nativeMarkup->SetNodeMoveCallback(Marshal.GetFunctionPointerForDelegate(_nodeMoveEventDelegate));
		}
	}

	private unsafe void Dispose_Native()
	{
		_nativeMarkup = null;
	}

	/// <summary>
	/// Hands the points, three doubles each, and the arrow's look to the native layer, which keeps
	/// the arrow and returns its id.
	/// </summary>
	public unsafe int AddArrow(ref CADTypes.Coordinate3D[] points, System.Drawing.Color colour, double lineWidth,
		CADTypes.MarkupPosition arrowPosition, double arrowHeadSize, double arrowHeadRatio)
	{
		// Pinning stops the garbage collector from moving the array while native code reads it,
		// and the pointer is valid only inside this block. An empty array pins to a null pointer
		// with a count of 0.
		fixed (CADTypes.Coordinate3D* nativePoints = points)
		{
			return _nativeMarkup->AddArrow((double*)nativePoints, points.Length, colour.ToArgb(), lineWidth,
				(int)arrowPosition, arrowHeadSize, arrowHeadRatio);
		}
	}

	public int AddArrow(ref CADTypes.Coordinate3D start, ref CADTypes.Coordinate3D end, System.Drawing.Color colour, double lineWidth,
		CADTypes.MarkupPosition arrowPosition, double arrowHeadSize, double arrowHeadRatio)
	{
		// Both points are copied into a two-element array, so native code sees a count of 2.
		CADTypes.Coordinate3D[] points = { start, end };
		return AddArrow(ref points, colour, lineWidth, arrowPosition, arrowHeadSize, arrowHeadRatio);
	}

	public int AddArrow(ref CADTypes.Coordinate3D[] points, System.Drawing.Color colour, double lineWidth,
		CADTypes.MarkupPosition arrowPosition)
	{
		return AddArrow(ref points, colour, lineWidth, arrowPosition, 0.25, 0.8);
	}

	public int AddArrow(ref CADTypes.Coordinate3D start, ref CADTypes.Coordinate3D end, System.Drawing.Color colour, double lineWidth,
		CADTypes.MarkupPosition arrowPosition)
	{
		return AddArrow(ref start, ref end, colour, lineWidth, arrowPosition, 0.25, 0.8);
	}

	public event NodeMoveDelegate NodeMoveEvent;

	protected void raise_NodeMoveEvent(float x, float y, float z)
	{
		// Copying the delegate first means a handler removed between the check and the call can't
		// cause a null invocation.
		var e = NodeMoveEvent;
		if (e != null)
		{
			e(x, y, z);
		}
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.Dispose_Native();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
};
} // namespace Velvovex
