/*
 * Wraps a pointer to a native CAD viewer and turns the viewer's callbacks into .NET events. The
 * constructor stores the pointer and fills in default colours and display options. Initialise must
 * then be given a host control and a parent window handle: it builds one delegate per callback,
 * keeps each in a field and passes their function pointers to the native viewer. Keyboard,
 * location, mouse button and file load callbacks raise their events at once on the calling thread.
 * View change, picked point, picked shape and DME callbacks pack their arguments and queue a
 * second, deferred delegate on the host control with BeginInvoke, so subscribers run on the
 * control's thread. Dispose and Close only drop the native pointer.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using static Velvovex.CADTypes;
using DMEPacketType = VelvovexCAD.DMEPacketType;

// This Class (CADViewer.CADViewer) provides the managed interface between native code
// and a .NET Window Form
namespace Velvovex
{
    public class CADViewer : IDisposable
    {
        // Allow access to the COM class
        protected Control _hostControl;
        /// <summary>
        /// Neither Dispose nor Close calls into the native viewer; both only set this pointer to
        /// null.
        /// </summary>
        unsafe protected VelvovexCAD.CADViewerInterface* _nativeCADViewer;

        // Define the structures used in the Display Options
        CADTypes.DisplayOptions DisplayOptions = new CADTypes.DisplayOptions();
        CADTypes.DisplayColours DisplayColours = new CADTypes.DisplayColours();

        double _lastChange = 0;

        /// <summary>
        /// Stays Zero until Initialise stores the handle it also passes to the native viewer.
        /// </summary>
        protected IntPtr _hWndParent = IntPtr.Zero;
        /// <summary>
        /// Stays empty until Initialise stores the name it also hands to the native viewer.
        /// </summary>
        protected string _appName = string.Empty;

        #region Managed clent code

        /// <summary>
        /// Constructor
        /// </summary>
        unsafe public CADViewer(VelvovexCAD.CADViewerInterface *nativeViewer)
        {
            // Only the pointer is stored here; native code cannot reach any of this object's
            // handlers until Initialise has passed the callback pointers.
            _nativeCADViewer = nativeViewer;

            // Set default colours (to replicate those in XT)
            Color Grey      = Color.FromArgb(179, 179, 179);
            // FromArgb with three values gives full alpha, so Transp is the only colour here that
            // is see-through; it is used for the markup text background.
            Color LightBlue = Color.FromArgb(192, 219, 255);
            Color Cream     = Color.FromArgb(140, 120, 83);
            Color DarkGrey  = Color.FromArgb(76, 76, 76);
            Color White     = Color.FromArgb(255, 255, 255);
            Color Transp    = Color.Transparent;
            Color Green     = Color.FromArgb(198,240,187);
            Color Highlight = Color.FromArgb(79,186,58);
            Color Red       = Color.FromArgb(255,25,102);
            Color DarkRed   = Color.FromArgb(204, 00, 00);
            Color DarkBlue  = Color.FromArgb(25, 25, 50);
            Color CDarkBlue = Color.FromArgb(50, 50, 50);
            
            this.DisplayColours.Model               = Grey;
            this.DisplayColours.Background          = LightBlue;
            this.DisplayColours.CADOutput           = Cream;
            this.DisplayColours.BackgroundModel     = DarkGrey;
            this.DisplayColours.MarkupText          = White;
            this.DisplayColours.MarkupTextBackground = Transp;
            this.DisplayColours.PreSelection        = Green;
            this.DisplayColours.Selection           = Highlight;
            this.DisplayColours.Probe               = DarkRed;
            this.DisplayColours.ProbeTriggered      = Red;
            this.DisplayColours.Stylus              = DarkBlue;
            this.DisplayColours.ApproachLine        = CDarkBlue;

            this.DisplayOptions.MeshDeviation               = 0.1f;
            this.DisplayOptions.PointSize                   = 1.5f;
            this.DisplayOptions.ShowProbeApproach           = true;
            this.DisplayOptions.ProbeTransparency           = 0.8f;

            this.DisplayOptions.AxisCrossOptions.ShowAxisCross = true;
            this.DisplayOptions.AxisCrossOptions.AxisCrossSize = 25;
            this.DisplayOptions.AxisCrossOptions.Origin = AxisCrossPosition.AC_BOTTOM_RIGHT;
            this.DisplayOptions.AxisCrossOptions.MarginPixels  = 20;
            this.DisplayOptions.AxisCrossOptions.MinSizePixels = 32;

            this.DisplayOptions.AxisCrossOptions.ShowRotationCube = true;
            this.DisplayOptions.AxisCrossOptions.RotationCubeSize   = 40;
        }

        /// <summary>
        /// Releases the reference to the native viewer
        /// </summary>
        unsafe private void ReleaseNativeViewer()
        {
            // No native call is made here, so whatever the native viewer holds, including the
            // callback pointers from Initialise, is left as it is.
            _nativeCADViewer = null;
        }

        /// <summary>
        /// Virtual dispose method
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path clears the pointer; with false the method does nothing.
            if (disposing)
            {
                ReleaseNativeViewer();
            }
        }

        /// <summary>
        /// Public dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector not to run a finalizer for this object, since the
            // dispose work has already been done.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Initialises the CAD Viewer outside of the constructor
        /// </summary>
        unsafe public void Initialise(string appName, Control hostControl, IntPtr hwndParent)
        {
            // The host control is the target of every BeginInvoke in the deferred callbacks.
            // Control.BeginInvoke throws InvalidOperationException when the control's window
            // handle has not been created, so the control should have a handle before the native
            // viewer starts calling back.
            _hostControl	    = hostControl;
            _appName 		    = appName;
            _hWndParent         = hwndParent;

            // Create keep-alive instances of the delegates to keep them alive for the
            // duration of the native objects reference. It is a requirement that
            // these Delegates survive for the entire life of the native viewer.
            // When they do not, the native callbacks will eventually fail.
            _mouseButtonEventDelegate     = new MouseButtonEventDelegate(          OnMouseButtonEvent);
            _locationEventDelegate        = new LocationEventDelegate(             OnLocationEvent);
            _keyboardEventDelegate        = new KeyboardEventDelegate(             OnKeyboardEvent);
            _viewChangeDelegate           = new ViewChangeDelegate(                OnViewChange);
            _pickedPointDelegate          = new PickedPointDelegate(               OnPickedPoint);
            _pickedShapeDelegate          = new PickedShapeDelegate(               OnPickedShape);
            _DMEInterfaceDelegate         = new DMEInterfaceDelegate(              OnDMEInterface);
            _fileLoadStateDelegate        = new FileLoadStateDelegate(             OnFileLoadStateCallback);
            // GC.KeepAlive only keeps an object reachable up to the point of the call. What keeps
            // these delegates alive for the native viewer is that they are stored in instance
            // fields, so they last as long as this CADViewer itself stays reachable.
            GC.KeepAlive(_mouseButtonEventDelegate);
            GC.KeepAlive(_locationEventDelegate);
            GC.KeepAlive(_keyboardEventDelegate);
            GC.KeepAlive(_viewChangeDelegate);
            GC.KeepAlive(_pickedPointDelegate);
            GC.KeepAlive(_pickedShapeDelegate);
            GC.KeepAlive(_DMEInterfaceDelegate);
            GC.KeepAlive(_fileLoadStateDelegate);

            // Create the 'managed' event handlers for the above events that use Control.BeginInvoke
            _viewChangeDelegateDeferred   = new ViewChangeDelegate(                OnViewChangeDeferred);
            // These are the targets queued with BeginInvoke. The shape and DME versions take
            // managed objects built during the native callback, so the queued call carries no
            // native pointer.
            _pickedPointDelegateDeferred  = new PickedPointDelegate(               OnPickedPointDeferred);
            _pickedShapeDelegateDeferred  = new PickedShapeDelegateManaged(        OnPickedShapeDeferred);
            _DMEInterfaceDelegateDeferred = new DMEInterfaceDelegateManaged(       OnDMEInterfaceDeferred);

            GC.KeepAlive(_viewChangeDelegateDeferred);
            GC.KeepAlive(_pickedPointDelegateDeferred);
            GC.KeepAlive(_pickedShapeDelegateDeferred);
            GC.KeepAlive(_DMEInterfaceDelegateDeferred);

            // Hand the native viewer its name, its parent window and the callbacks. The name is a
            // UTF-16 copy that the context frees on leaving; the viewer keeps its own copy.
            using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
            {
                char* name;
                context._clean_up_list.AddLast(new msclr.interop.UnmanagedStringHolder(&name, appName));
                // The function pointers must stay in the order the native Initialise expects:
                // mouse button, location, keyboard, view change, picked point, picked shape, DME,
                // file load.
                _nativeCADViewer->Initialise(name, hwndParent,
                    Marshal.GetFunctionPointerForDelegate(_mouseButtonEventDelegate),
                    Marshal.GetFunctionPointerForDelegate(_locationEventDelegate),
                    Marshal.GetFunctionPointerForDelegate(_keyboardEventDelegate),
                    Marshal.GetFunctionPointerForDelegate(_viewChangeDelegate),
                    Marshal.GetFunctionPointerForDelegate(_pickedPointDelegate),
                    Marshal.GetFunctionPointerForDelegate(_pickedShapeDelegate),
                    Marshal.GetFunctionPointerForDelegate(_DMEInterfaceDelegate),
                    Marshal.GetFunctionPointerForDelegate(_fileLoadStateDelegate));
            }
        }

        /// <summary>
        /// Same effect as ReleaseNativeViewer: the delegate fields and host control are left
        /// untouched and no callback is unregistered on the native side.
        /// </summary>
        unsafe public void Close()
        {
            _nativeCADViewer = null;
        }
        #endregion

        #region Events
        
        #region Keyboard Event

        /// <summary>
        /// The same delegate type serves the native callback and the public event. The MarshalAs
        /// attributes fix the native layout: the enums pass as 4-byte integers and the bool as a
        /// single byte.
        /// </summary>
        public delegate void KeyboardEventDelegate([MarshalAs(UnmanagedType.I4)] CADTypes.KeyValue key, [MarshalAs(UnmanagedType.I4)] CADTypes.KeyState modifiers, [MarshalAs(UnmanagedType.U1)] bool pressed);
        private       KeyboardEventDelegate _keyboardEventDelegate;
        private       KeyboardEventDelegate _keyboardEventDelegateDeferred;

        /// <summary>
        /// Event Handler
        /// </summary>
        public event KeyboardEventDelegate KeyboardEvent;

        /// <summary>
        /// Lets derived classes raise the event directly; it does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void raise_KeyboardEvent([MarshalAs(UnmanagedType.I4)] CADTypes.KeyValue key, [MarshalAs(UnmanagedType.I4)] CADTypes.KeyState modifiers, [MarshalAs(UnmanagedType.U1)] bool pressed)
        {
            if (this.KeyboardEvent != null)
            {
                this.KeyboardEvent(key, modifiers, pressed);
            }
        }

        #endregion

        #region Location Event

        /// <summary>
        /// OnLocationEvent invokes this directly on the native caller's thread, with no switch to
        /// the UI thread.
        /// </summary>
        public delegate void LocationEventDelegate(int xPos, int yPos);
        private       LocationEventDelegate _locationEventDelegate;
        private       LocationEventDelegate _locationEventDelegateDeferred;

        /// <summary>
        /// Event Handler
        /// </summary>
        public event LocationEventDelegate LocationEvent;

        protected void raise_LocationEvent(int xPos, int yPos)
        {
            if (this.LocationEvent != null)
            {
                this.LocationEvent(xPos, yPos);
            }
        }

        #endregion

        #region Mouse Button Event

        /// <summary>
        /// Handled is passed by reference, so a subscriber can write a value back to the native
        /// caller. With several subscribers they all share one location, so the last writer wins.
        /// </summary>
        public delegate void MouseButtonEventDelegate(int xPos, int yPos, [MarshalAs(UnmanagedType.I4)] CADTypes.MouseButtonValue mb, [MarshalAs(UnmanagedType.U1)] bool pressed, [MarshalAs(UnmanagedType.I4)] CADTypes.KeyState modifiers,[MarshalAs(UnmanagedType.I4)] CADTypes.ClickObject clickObject, ref int Handled);
        private       MouseButtonEventDelegate _mouseButtonEventDelegate;
        private       MouseButtonEventDelegate _mouseButtonEventDelegateDeferred;

        /// <summary>
        /// Event Handler
        /// </summary>
        public event MouseButtonEventDelegate MouseButtonEvent;

        protected void raise_MouseButtonEvent(int xPos, int yPos, [MarshalAs(UnmanagedType.I4)] CADTypes.MouseButtonValue mb, [MarshalAs(UnmanagedType.U1)] bool pressed, [MarshalAs(UnmanagedType.I4)] CADTypes.KeyState modifiers, [MarshalAs(UnmanagedType.I4)] CADTypes.ClickObject clickObject, ref int Handled)
        {
            if (this.MouseButtonEvent != null)
            {
                this.MouseButtonEvent(xPos, yPos, mb, pressed, modifiers, clickObject, ref Handled);
            }
        }

        #endregion

        #region View Change Event

        /// <summary>
        /// Used for both the native callback and the deferred UI-thread call, since both carry only
        /// two enum values.
        /// </summary>
        public delegate void ViewChangeDelegate([MarshalAs(UnmanagedType.I4)] CADTypes.ViewChangeState changeState, [MarshalAs(UnmanagedType.I4)] CADTypes.ViewChanges changes);
        private       ViewChangeDelegate _viewChangeDelegate;
        private       ViewChangeDelegate _viewChangeDelegateDeferred;

        /// <summary>
        /// Event Handler
        /// </summary>
        public event ViewChangeDelegate ViewChangeEvent;

        protected void raise_ViewChangeEvent([MarshalAs(UnmanagedType.I4)] CADTypes.ViewChangeState changeState, [MarshalAs(UnmanagedType.I4)] CADTypes.ViewChanges changes)
        {
            if (this.ViewChangeEvent != null)
            {
                this.ViewChangeEvent(changeState, changes);
            }
        }

        #endregion

        #region Picked Point Event

        /// <summary>
        /// The nine arguments here match the order of the object array built in OnPickedPoint.
        /// </summary>
        public delegate void PickedPointDelegate(float X, float Y, float Z, float i, float j, float k, float r, [MarshalAs(UnmanagedType.U1)] bool buttonPressed, int faceId);
        private       PickedPointDelegate _pickedPointDelegate;
        private       PickedPointDelegate _pickedPointDelegateDeferred;

        /// <summary>
        /// Event Handler
        /// </summary>
        public event PickedPointDelegate PickedPointEvent;

        protected void raise_PickedPointEvent(float X, float Y, float Z, float i, float j, float k, float r, [MarshalAs(UnmanagedType.U1)] bool buttonPressed, int faceId)
        {
            if (this.PickedPointEvent != null)
            {
                this.PickedPointEvent(X, Y, Z, i, j, k, r, buttonPressed, faceId);
            }
        }

        #endregion

        #region Picked Shape Event

        /// <summary>
        /// The native form gets a pointer to native shape details. The managed form below gets a
        /// CADShapeDetails that OnPickedShape builds from that pointer.
        /// </summary>
        unsafe public delegate void PickedShapeDelegate([MarshalAs(UnmanagedType.U1)] bool selected, VelvovexCAD.ShapeDetails* details);
        private PickedShapeDelegate _pickedShapeDelegate;

        public delegate void PickedShapeDelegateManaged([MarshalAs(UnmanagedType.U1)] bool selected, CADShapeDetails details);
        private PickedShapeDelegateManaged _pickedShapeDelegateDeferred;

        /// <summary>
        /// Event Handler
        /// </summary>
        public event PickedShapeDelegateManaged PickedShapeEvent;

        protected void raise_PickedShapeEvent([MarshalAs(UnmanagedType.U1)] bool selected, CADShapeDetails details)
        {
            if (this.PickedShapeEvent != null)
            {
                this.PickedShapeEvent(selected, details);
            }
        }

        #endregion

        #region DME Interface Event

        /// <summary>
        /// The packet's PacketType field decides which native packet struct OnDMEInterface casts
        /// the pointer to.
        /// </summary>
        unsafe public delegate void DMEInterfaceDelegate(VelvovexCAD.DMEPacket_Base* pPacket);

        private DMEInterfaceDelegate _DMEInterfaceDelegate;

        public delegate void DMEInterfaceDelegateManaged(DMEInterface.DMEPacket_Base packet);

        private DMEInterfaceDelegateManaged _DMEInterfaceDelegateDeferred;

        /// <summary>
        /// Event Handler
        /// </summary>
        public event DMEInterfaceDelegateManaged DMEInterfaceEvent;

        protected void raise_DMEInterfaceEvent(DMEInterface.DMEPacket_Base packet)
        {
            if (this.DMEInterfaceEvent != null)
            {
                this.DMEInterfaceEvent(packet);
            }
        }

        #endregion

        #region Load State Event

        /// <summary>
        /// The native side passes a pointer to a bool. OnFileLoadStateCallback writes the
        /// subscribers' cancel choice to it before returning.
        /// </summary>
        unsafe public delegate void FileLoadStateDelegate([MarshalAs(UnmanagedType.I4)] CADTypes.FileLoadState loadState, int percentageComplete, bool* pCancel);
        private FileLoadStateDelegate _fileLoadStateDelegate;

        public delegate void FileLoadStateDelegateManaged([MarshalAs(UnmanagedType.I4)] CADTypes.FileLoadState loadState, int percentageComplete, ref bool Cancel);
        private FileLoadStateDelegateManaged _fileLoadStateDelegateDeferred;

        /// <summary>
        /// Event Handler
        /// </summary>
        public event FileLoadStateDelegateManaged FileLoadStateEvent;

        protected void raise_FileLoadStateEvent([MarshalAs(UnmanagedType.I4)] CADTypes.FileLoadState loadState, int percentageComplete, ref bool Cancel)
        {
            if (this.FileLoadStateEvent != null)
            {
                this.FileLoadStateEvent(loadState, percentageComplete, ref Cancel);
            }
        }

        #endregion

        #region Event Handling Stubs

        /// <summary>
        /// Handles keyboard events form CAD Viewer and raises beyond to subscribers
        /// </summary>
        private void OnKeyboardEvent([MarshalAs(UnmanagedType.I4)] CADTypes.KeyValue key, [MarshalAs(UnmanagedType.I4)] CADTypes.KeyState modifiers, [MarshalAs(UnmanagedType.U1)] bool pressed)
        {
            // Runs on whatever thread the native viewer calls from, so subscribers that touch
            // controls must marshal to the UI thread themselves.
            if (this.KeyboardEvent != null)
                this.KeyboardEvent(key, modifiers, pressed); 
        }

        /// <summary>
        /// Handles XY change events from CADViewer on the non-UI thread and raises beyond to subscribers.
        /// </summary>
        private void OnLocationEvent(int xPos, int yPos)
        {
            // Copying the event to a local means a subscriber removed on another thread between
            // the null check and the call cannot cause a null invoke.
            LocationEventDelegate eltemp = this.LocationEvent;
            if (eltemp != null)
                eltemp(xPos, yPos);
        }

        /// <summary>
        /// Handles mouse button events from CAD Viewer and raises beyond to subscribers
        /// </summary>
        private void OnMouseButtonEvent(int xPos, int yPos, [MarshalAs(UnmanagedType.I4)] CADTypes.MouseButtonValue mb, [MarshalAs(UnmanagedType.U1)] bool pressed, [MarshalAs(UnmanagedType.I4)] CADTypes.KeyState modifiers, [MarshalAs(UnmanagedType.I4)] CADTypes.ClickObject clickObject, ref int Handled)
        {
            // This must stay synchronous: Handled is read back by the native caller once this
            // returns, so deferring the call would lose any value a subscriber writes.
            if (this.MouseButtonEvent != null)
                this.MouseButtonEvent(xPos, yPos, mb, pressed, modifiers,clickObject, ref Handled);
        }

        /// <summary>
        /// Handles View Change events from CADViewer on the non-UI thread and raises them to subscribers
        /// on the UI thread (see also Control.BeginInvoke)
        /// </summary>
        private void OnViewChange([MarshalAs(UnmanagedType.I4)] CADTypes.ViewChangeState changeState, [MarshalAs(UnmanagedType.I4)] CADTypes.ViewChanges changes)
        {
            // BeginInvoke takes the arguments as an object array, boxing the enums. Slot 0 must be
            // changeState and slot 1 changes, to match OnViewChangeDeferred's parameters.
            object[] ParameterList = new object[2];
            ParameterList[0] = changeState;
            ParameterList[1] = changes;

            // BeginInvoke returns at once. OnViewChangeDeferred later runs on the thread that owns
            // the host control's handle, so the native thread is never blocked by subscribers.
            _hostControl.BeginInvoke(_viewChangeDelegateDeferred, ParameterList);
        }

        /// <summary>
        /// Handles picked point events from CADViewer on the non-UI thread and raises them to subscribers
        /// on the UI thread (see also Control.BeginInvoke)
        /// </summary>
        private void OnPickedPoint(float X, float Y, float Z, float i, float j, float k, float r, [MarshalAs(UnmanagedType.U1)] bool buttonPressed, int faceId)
        {
            // Nine slots in delegate order: X, Y, Z, i, j, k, r, buttonPressed, faceId. A wrong
            // count or order makes the deferred invoke fail with an argument error.
            object[] ParameterList = new object[9];
            ParameterList[0] = X;
            ParameterList[1] = Y;
            ParameterList[2] = Z;
            ParameterList[3] = i;
            ParameterList[4] = j;
            ParameterList[5] = k;
            ParameterList[6] = r;
            ParameterList[7] = buttonPressed;
            ParameterList[8] = faceId;

            _hostControl.BeginInvoke(_pickedPointDelegateDeferred, ParameterList);
        }

        /// <summary>
        /// Handles picked shape events from CADViewer on the non-UI thread and raises them to subscribers
        /// on the UI thread (see also Control.BeginInvoke)
        /// </summary>
        unsafe private void OnPickedShape([MarshalAs(UnmanagedType.U1)] bool selected, VelvovexCAD.ShapeDetails* details)
        {
            object[] ParameterList = new object[2];
            ParameterList[0] = selected;
            // The CADShapeDetails is built here, while the native callback is still running. Only
            // the managed object, not the native pointer, is queued for the UI thread.
            ParameterList[1] = new CADShapeDetails(details);

            _hostControl.BeginInvoke(_pickedShapeDelegateDeferred, ParameterList);
        }

        /// <summary>
        /// Handles DME events from CADViewer on the non-UI thread and raises them to subscribers
        /// on the UI thread (see also Control.BeginInvoke)
        /// </summary>
        unsafe private void OnDMEInterface(VelvovexCAD.DMEPacket_Base* pPacket)
        {
            // Each case casts the base pointer to the native struct that matches PacketType and
            // wraps it in the managed packet of the same kind. Any other PacketType yields a plain
            // DMEPacket_Base built without reading pPacket.
            DMEInterface.DMEPacket_Base returnPacket;

            switch (pPacket->PacketType)
            {
            case DMEPacketType.DME_UPDATESTATE:
                returnPacket = new DMEInterface.DMEPacket_Update((VelvovexCAD.DMEPacket_Update*)pPacket);
                break;

            case DMEPacketType.DME_DIALOGOPEN:
                returnPacket = new DMEInterface.DMEPacket_Open((VelvovexCAD.DMEPacket_Open*)pPacket);
                break;

            case DMEPacketType.DME_DIALOGCLOSE:
                returnPacket = new DMEInterface.DMEPacket_Close((VelvovexCAD.DMEPacket_Close*)pPacket);
                break;

            case DMEPacketType.DME_APPLICATIONCOMMAND:
                returnPacket = new DMEInterface.DMEPacket_AppCommand((VelvovexCAD.DMEPacket_AppCommand*)pPacket);
                break;

            case DMEPacketType.DME_XYALIGNMENT:
                returnPacket = new DMEInterface.DMEPacket_XYAlignment((VelvovexCAD.DMEPacket_XYAlignment*)pPacket);
                break;

            default:
                returnPacket = new DMEInterface.DMEPacket_Base();
                break;
            }

            object[] ParameterList = new object[1];
            ParameterList[0] = returnPacket;

            // Subscribers receive the managed packet later on the UI thread, after this callback
            // has returned to native code.
            _hostControl.BeginInvoke(_DMEInterfaceDelegateDeferred, ParameterList);  
        }

        /// <summary>
        /// Handles call back from CAD viewer interface
        /// </summary>
        unsafe private void OnFileLoadStateCallback([MarshalAs(UnmanagedType.I4)] CADTypes.FileLoadState loadState, int percentageComplete, bool* pCancel)
        {
            // Cancel starts false, so native code reads false when there are no subscribers. The
            // event runs synchronously so its result can be written through pCancel before
            // returning. With several subscribers sharing one ref, the last write wins: one
            // setting true and a later one setting false gives false.
            bool Cancel = false;
            if (this.FileLoadStateEvent != null)
                this.FileLoadStateEvent(loadState, percentageComplete, ref Cancel);
            *pCancel = Cancel;
        }

        /*
         * Deferred versions of calls - used to make sure that calls raised with BeginInvoke occur asynchronously.
         * */

        private void OnViewChangeDeferred([MarshalAs(UnmanagedType.I4)] CADTypes.ViewChangeState changeState, [MarshalAs(UnmanagedType.I4)] CADTypes.ViewChanges changes)
        {
            // Runs on the host control's thread via BeginInvoke; copying the event to a local
            // guards against it being cleared between the check and the call.
            ViewChangeDelegate eltemp = this.ViewChangeEvent;
            if (eltemp != null)
                eltemp(changeState, changes);
        }

        /// <summary>
        /// Receives the nine boxed values from OnPickedPoint, unboxed by the delegate invocation in
        /// the same order.
        /// </summary>
        private void OnPickedPointDeferred(float X, float Y, float Z, float i, float j, float k, float r, [MarshalAs(UnmanagedType.U1)] bool buttonPressed, int faceId)
        {
            PickedPointDelegate eltemp = this.PickedPointEvent;
            if (eltemp != null)
                eltemp(X, Y, Z, i, j, k, r, buttonPressed,faceId);
        }

        /// <summary>
        /// The details object was built on the native thread in OnPickedShape and is only read here
        /// on the UI thread.
        /// </summary>
        private void OnPickedShapeDeferred([MarshalAs(UnmanagedType.U1)] bool selected, CADShapeDetails details)
        {
            PickedShapeDelegateManaged eltemp = this.PickedShapeEvent;
            if(eltemp != null)
                eltemp(selected, details);
        }

        /// <summary>
        /// Gets the already-converted managed packet from OnDMEInterface; the native packet pointer
        /// is not used here.
        /// </summary>
        private void OnDMEInterfaceDeferred(DMEInterface.DMEPacket_Base packet)
        {
            DMEInterfaceDelegateManaged eltemp = this.DMEInterfaceEvent;
            if (eltemp != null)
                eltemp(packet);
        }

        #endregion

        #endregion
    }
}
