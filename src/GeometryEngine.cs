using System;
using System.Runtime.InteropServices;

namespace Velvovex
{
/// <summary>
/// Wraps a native geometry kernel pointer and turns its progress callbacks into managed events that
/// can request cancellation.
/// </summary>
public class GeometryEngine : IDisposable
{
#pragma warning disable 1591 // disable warnings for undocumented types
	// Member delegate types
	public unsafe delegate void FileLoadStateDelegate(Velvovex.CADTypes.FileLoadState loadState, int percentageComplete, bool* pCancel);
	/// <summary>
	/// Managed form of the load callback; handlers set Cancel to true to ask the kernel to stop
	/// loading.
	/// </summary>
	public delegate void FileLoadStateDelegateManaged(Velvovex.CADTypes.FileLoadState loadState, int percentageComplete, ref bool Cancel);
	public unsafe delegate void PointsFitStateDelegate(int iteration, double RMSValue, bool* pCancel);
	public delegate void PointsFitStateDelegateManaged(int iteration, double RMSValue, ref bool Cancel);
#pragma warning restore

	private unsafe VelvovexCAD.GeometryEngine* _nativeCADKernel;
	private FileLoadStateDelegate _fileLoadStateDelegate;
	private PointsFitStateDelegate _pointsFitStateDelegate;
	private FileLoadStateDelegateManaged _fileLoadStateDelegateDeferred;

	/// <summary>
	/// The pointer is stored as given; this class never frees the native kernel, Dispose only
	/// clears the reference.
	/// </summary>
	public unsafe GeometryEngine(VelvovexCAD.GeometryEngine* nativeCADKernel)
	{
		// Both callback delegates are held in fields so they live as long as this object;
		// GC.KeepAlive alone does not extend their lifetime past the constructor.
		_nativeCADKernel = nativeCADKernel;

		// Create delegate for unmanaged code
		_fileLoadStateDelegate = new FileLoadStateDelegate(OnFileLoadStateCallback);
		// and keep it loaded for the rest of our runtime
		GC.KeepAlive(_fileLoadStateDelegate);

		// Create points fit delegate for unmanaged code
		_pointsFitStateDelegate = new PointsFitStateDelegate(OnPointsFitStateCallback);
		// and keep it loaded for the rest of our runtime
		GC.KeepAlive(_pointsFitStateDelegate);

		// Hand both to the native kernel; after CADInterface.Dispose there is none to hand them to.
		if (nativeCADKernel != null)
		{
			nativeCADKernel->SetCallbacks(Marshal.GetFunctionPointerForDelegate(_fileLoadStateDelegate),
				Marshal.GetFunctionPointerForDelegate(_pointsFitStateDelegate));
		}
	}


	public event FileLoadStateDelegateManaged FileLoadStateEvent;

	protected void raise_FileLoadStateEvent(Velvovex.CADTypes.FileLoadState loadState, int percentageComplete, ref bool cancel)
	{
		// Copy the event to a local so a handler removed on another thread cannot leave it null
		// between the check and the call.
		var e = FileLoadStateEvent;
		if (e != null)
		{
			e(loadState, percentageComplete, ref cancel);
		}
	}


	public event PointsFitStateDelegateManaged PointsFitStateEvent;

	protected void raise_PointsFitStateEvent(int iteration, double RMSValue, ref bool cancel)
	{
		var e = PointsFitStateEvent;
		if (e != null)
		{
			e(iteration, RMSValue, ref cancel);
		}
	}


	/// <summary>
	/// Called from native code; cancel starts false so the kernel keeps loading when no handler is
	/// attached or none sets it.
	/// </summary>
	private unsafe void OnFileLoadStateCallback(Velvovex.CADTypes.FileLoadState loadState, int percentageComplete, bool* pCancel)
	{
		bool cancel = false;
		var e = FileLoadStateEvent;
		if (e != null)
		{
			e(loadState, percentageComplete, ref cancel);
		}
		*pCancel = cancel;
	}


	/// <summary>
	/// Same pattern as the load callback: the kernel reads *pCancel after the call, so it must
	/// always be written.
	/// </summary>
	private unsafe void OnPointsFitStateCallback(int iteration, double RMSValue, bool* pCancel)
	{
		bool cancel = false;
		var e = PointsFitStateEvent;
		if (e != null)
		{
			e(iteration, RMSValue, ref cancel);
		}
		*pCancel = cancel;
	}

#region IDisposable Members

	private unsafe void Dispose_Native()
	{
		this._nativeCADKernel = null;
	}
#endregion


#region IDisposable Members
	/// <summary>
	/// Only clears the native pointer when disposing is true; there is no finalizer, so false does
	/// nothing.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			// Free any other managed objects here.
			this.Dispose_Native();
		}
	}

	public void Dispose()
	{
		// Dispose of unmanaged resources.
		Dispose(true);
		// Suppress finalization.
		GC.SuppressFinalize(this);
	}
#endregion
}
}
