/*
 * Owns one native CAD interface object. The constructor allocates 168 raw bytes with the native
 * operator new and constructs the object in place, and Dispose runs its destructor and frees the
 * same block. The getters hand out managed wrappers for a geometry engine, a viewer and four
 * layers; each is built from a pointer the native object returns and is cached on the first call.
 * The msclr.interop classes look after temporary native memory: marshal_context disposes whatever
 * is put in its list, and the holder classes free a native array or an HGlobal string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace Velvovex
{
	public class CADInterface : IDisposable
	{
		/// <summary>
		/// Byte size of the native object; the same value goes to both OperatorNew and
		/// OperatorDelete so that the release matches the allocation.
		/// </summary>
		private const ulong NativeCADInterfaceSize = 168;

		public CADTypes.DebugOptions DebugOptions;

		/// <summary>
		/// Null when allocation returned null or after ReleaseNativeInterface has run; otherwise it
		/// points at a constructed native object that this instance owns.
		/// </summary>
		private unsafe VelvovexCAD.CADInterface* _nativeCADInterface;

		private GeometryEngine _CADKernel;

		private CADViewer _CADViewer;

		private CADLayer _CADMarkup;

		private CADLayer _CADAnnotation;

		private CADLayer _CADGeneral;

		private CADLayer _CADProbeLayer;

		public unsafe CADInterface()
		{
			VelvovexCAD.CADInterface* memory = (VelvovexCAD.CADInterface*)NativeMethods.OperatorNew(NativeCADInterfaceSize);
			// Stays false if ConstructCADInterface throws, so the finally block frees the raw
			// memory instead of leaking it; on success, freeing is left to ReleaseNativeInterface.
			// A null allocation skips construction and leaves the pointer null.
			bool constructed = false;
			VelvovexCAD.CADInterface* nativeInterface;
			try
			{
				nativeInterface = memory != null ? NativeMethods.ConstructCADInterface(memory) : null;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.OperatorDelete(memory, NativeCADInterfaceSize);
				}
			}
			_nativeCADInterface = nativeInterface;
			_CADKernel = null;
			_CADViewer = null;
			_CADMarkup = null;
			_CADGeneral = null;
			_CADAnnotation = null;
			_CADProbeLayer = null;
			GC.KeepAlive(this);
		}

		private unsafe void ReleaseNativeInterface()
		{
			VelvovexCAD.CADInterface* nativeInterface = _nativeCADInterface;
			// Destructs before freeing, which is construction in reverse. Clearing the field
			// afterwards makes a second Dispose call do nothing.
			if (nativeInterface != null)
			{
				NativeMethods.DestructCADInterface(nativeInterface);
				NativeMethods.OperatorDelete(nativeInterface, NativeCADInterfaceSize);
				_nativeCADInterface = null;
			}
			GC.KeepAlive(this);
		}

		public unsafe GeometryEngine GetCADKernel()
		{
			// Created on the first call and cached, so every later call returns the same wrapper;
			// the viewer and layer getters below follow the same pattern.
			if (_CADKernel == null)
			{
				_CADKernel = new GeometryEngine(NativeMethods.GetCADKernel(_nativeCADInterface));
			}
			GC.KeepAlive(this);
			return _CADKernel;
		}

		public unsafe CADViewer GetCADViewer()
		{
			if (_CADViewer == null)
			{
				_CADViewer = new CADViewer(NativeMethods.GetCADViewer(_nativeCADInterface));
			}
			GC.KeepAlive(this);
			return _CADViewer;
		}

		public unsafe CADLayer GetCADMarkup()
		{
			if (_CADMarkup == null)
			{
				_CADMarkup = new CADLayer(NativeMethods.GetCADMarkup(_nativeCADInterface));
			}
			GC.KeepAlive(this);
			return _CADMarkup;
		}

		public unsafe CADLayer GetCADAnnotation()
		{
			if (_CADAnnotation == null)
			{
				_CADAnnotation = new CADLayer(NativeMethods.GetCADAnnotation(_nativeCADInterface));
			}
			GC.KeepAlive(this);
			return _CADAnnotation;
		}

		public unsafe CADLayer GetCADGeneral()
		{
			if (_CADGeneral == null)
			{
				_CADGeneral = new CADLayer(NativeMethods.GetCADGeneral(_nativeCADInterface));
			}
			GC.KeepAlive(this);
			return _CADGeneral;
		}

		public unsafe CADLayer GetCADProbeLayer()
		{
			if (_CADProbeLayer == null)
			{
				_CADProbeLayer = new CADLayer(NativeMethods.GetCADProbeLayer(_nativeCADInterface));
			}
			GC.KeepAlive(this);
			return _CADProbeLayer;
		}

		/// <summary>
		/// Only the native interface is released; the cached wrappers are left as they are. With
		/// disposing false nothing happens.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseNativeInterface();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
namespace Velvovex
{
	internal static class NativeVector
	{
		/// <summary>
		/// Copies the engine's vector of three doubles into a managed array.
		/// </summary>
		internal static unsafe double[] ToArray(double* vector)
		{
			return new double[] { vector[0], vector[1], vector[2] };
		}
	}
}
namespace msclr.interop
{
	internal class context_node_base
	{
		public static bool _Needs_Context = true;
	}

	internal class marshal_context : IDisposable
	{
		public class CleanUpToken
		{
		}

		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		private void CleanUp()
		{
			// Disposes each listed item that implements IDisposable, in the order the items were
			// added. Other items are skipped, and the list is not cleared.
			foreach (object item in _clean_up_list)
			{
				IDisposable disposable = item as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				CleanUp();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	internal class NativeBufferHandle : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		private unsafe void ReleaseBuffer()
		{
			NativeMethods.DeleteArray((void*)_ptr);
			_ptr = null;
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Runs whatever the value of disposing; the pointer is nulled after the delete, so a
			// second call deletes nothing.
			ReleaseBuffer();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	internal class UnmanagedStringHolder : context_node_base, IDisposable
	{
		private IntPtr _ip;

		/// <summary>
		/// Copies the string into HGlobal memory as null-terminated UTF-16 and writes its address
		/// through _to_object; that pointer stays valid until this holder is disposed. A null
		/// string yields a null pointer.
		/// </summary>
		public unsafe UnmanagedStringHolder(char** _to_object, string _from_object)
		{
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip.ToPointer();
		}

		private void FreeString()
		{
			// The zero check and reset let Dispose run more than once without freeing twice.
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
				_ip = IntPtr.Zero;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			FreeString();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
