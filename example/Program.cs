/*
 * Sets up a Form and a CADInterface, hooks console-printing handlers to the viewer's, kernel's and
 * markup layer's events, adds two arrows, then reaches the engine through NativeMethods.Current
 * and raises each event once. Keyboard, mouse, location, load-state, fit-state and node-move
 * handlers run inside the raise calls, and the mouse, load and fit calls return what those
 * handlers wrote back. The view change, the picks and the two packets arrive later, so their
 * handlers bump a counter and the final loop pumps messages until five have come.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Velvovex;

// A host application's use of the library. The stand-in engine (stubs/) raises the events that
// the real engine would raise on its own.
internal static unsafe class Program
{
	private static void Main()
	{
		using (Form form = new Form())
		using (CADInterface cad = new CADInterface())
		{
			CADViewer viewer = cad.GetCADViewer();
			GeometryEngine kernel = cad.GetCADKernel();
			CADLayer markup = cad.GetCADMarkup();
			// Initialise must come before any viewer Raise call, because the engine's viewer
			// stores the callback pointers those calls invoke only when Initialise runs.
			viewer.Initialise("Velvovex example", form, form.Handle);

			// Counts the deferred handlers that have run: one view change, one picked point, one
			// picked shape and two packets make the five that the final loop waits for.
			int deferred = 0;
			viewer.KeyboardEvent += (key, modifiers, pressed) => Console.WriteLine("key {0} {1} pressed={2}", key, modifiers, pressed);
			viewer.MouseButtonEvent += (int x, int y, CADTypes.MouseButtonValue button, bool pressed, CADTypes.KeyState modifiers,
				CADTypes.ClickObject clickObject, ref int handled) =>
			{
				Console.WriteLine("mouse {0} pressed={1} at {2},{3} on {4}", button, pressed, x, y, clickObject);
				// RaiseMouseButton returns this value, so the call below prints handled=1.
				handled = 1;
			};
			viewer.LocationEvent += (x, y) => Console.WriteLine("location {0},{1}", x, y);
			viewer.FileLoadStateEvent += (CADTypes.FileLoadState state, int percentage, ref bool cancel) =>
				Console.WriteLine("viewer load {0} {1}%", state, percentage);
			viewer.ViewChangeEvent += (state, changes) => { deferred++; Console.WriteLine("view change {0} {1}", state, changes); };
			viewer.PickedPointEvent += (x, y, z, i, j, k, r, pressed, faceId) =>
			{
				deferred++;
				Console.WriteLine("picked point ({0}, {1}, {2}) normal ({3}, {4}, {5}) r={6} face {7}", x, y, z, i, j, k, r, faceId);
			};
			viewer.PickedShapeEvent += (selected, details) =>
			{
				deferred++;
				Console.WriteLine("picked shape {0} face {1} radius {2} selected={3}", details.Type, details.FaceId, details.Radius, selected);
			};
			viewer.DMEInterfaceEvent += packet =>
			{
				deferred++;
				// Only the update packet is matched to its own class; the open packet falls
				// through to the second format.
				DMEInterface.DMEPacket_Update update = packet as DMEInterface.DMEPacket_Update;
				Console.WriteLine(update != null
					? string.Format("DME update at ({0}) buttons {1}", string.Join(", ", update.Position), update.Buttons)
					: string.Format("DME {0} valid={1}", packet.PacketType, packet.IsValid(DMEInterface.InterfaceId)));
			};
			kernel.FileLoadStateEvent += (CADTypes.FileLoadState state, int percentage, ref bool cancel) =>
			{
				// The loop below raises 25 and then 50, so the second step sets cancel and 75 is
				// never raised.
				cancel = percentage >= 50;
				Console.WriteLine("kernel load {0} {1}% cancel={2}", state, percentage, cancel);
			};
			kernel.PointsFitStateEvent += (int iteration, double rms, ref bool cancel) =>
				Console.WriteLine("fit iteration {0} RMS {1}", iteration, rms);
			markup.NodeMoveEvent += (x, y, z) => Console.WriteLine("node moved to ({0}, {1}, {2})", x, y, z);

			CADTypes.Coordinate3D start = new CADTypes.Coordinate3D(0, 0, 0);
			CADTypes.Coordinate3D end = new CADTypes.Coordinate3D(10, 0, 5);
			CADTypes.Coordinate3D[] path = { start, new CADTypes.Coordinate3D(5, 5, 0), end };
			// Ids count from 1 within the layer, so these print 1 and then 2; the second arrow
			// keeps all three points of the path.
			Console.WriteLine("arrow id {0}", markup.AddArrow(ref start, ref end, Color.Red, 2.0, CADTypes.MarkupPosition.MP_End));
			Console.WriteLine("arrow id {0}", markup.AddArrow(ref path, Color.Blue, 1.0, CADTypes.MarkupPosition.MP_Mid));

			// In the engine's place: the stand-in raises one of each event.
			VelvovexCAD.CADInterface* engine = NativeMethods.Current;
			engine->Viewer->RaiseKeyboard((int)CADTypes.KeyValue.KEY_R, (int)CADTypes.KeyState.KEYSTATE_Ctl, true);
			Console.WriteLine("  handled={0}", engine->Viewer->RaiseMouseButton(320, 240, (int)CADTypes.MouseButtonValue.MOUSEBUTTON_1,
				true, (int)CADTypes.KeyState.KEYSTATE_None, (int)CADTypes.ClickObject.CO_MODEL));
			engine->Viewer->RaiseLocation(321, 242);
			engine->Viewer->RaiseViewChange((int)CADTypes.ViewChangeState.VCS_Completed, (int)CADTypes.ViewChanges.VC_Position);
			engine->Viewer->RaisePickedPoint(12.5f, 4f, -1f, 0f, 0f, 1f, 0f, true, 3);
			VelvovexCAD.ShapeDetails shape = new VelvovexCAD.ShapeDetails();
			shape.Type = (int)CADShapeDetails.ShapeType.Shape_Cylinder;
			shape.FaceId = 3;
			shape.Radius = 6.35;
			// The details live on this stack frame, and the wrapper copies them during the call.
			engine->Viewer->RaisePickedShape(true, &shape);
			VelvovexCAD.DMEPacket_Update update = new VelvovexCAD.DMEPacket_Update();
			update.Header.PacketType = VelvovexCAD.DMEPacketType.DME_UPDATESTATE;
			update.Position[0] = 100;
			update.Position[1] = 50;
			update.Position[2] = 25;
			update.Buttons = (int)DMEInterface.ButtonStates.BUTTONSTATE_TakePoint;
			// The header is the first field, so its address is the packet's address; PacketType
			// tells the handler which packet lies behind it.
			engine->Viewer->RaiseDMEInterface(&update.Header);
			VelvovexCAD.DMEPacket_Open open = new VelvovexCAD.DMEPacket_Open();
			open.Header.PacketType = VelvovexCAD.DMEPacketType.DME_DIALOGOPEN;
			engine->Viewer->RaiseDMEInterface(&open.Header);
			// The viewer's load handler never sets cancel, so this prints cancel=False.
			Console.WriteLine("  cancel={0}", engine->Viewer->RaiseFileLoadState((int)CADTypes.FileLoadState.FLS_RenderingModel, 90));
			for (int percentage = 25; percentage <= 75; percentage += 25)
			{
				if (engine->Kernel->RaiseFileLoadState((int)CADTypes.FileLoadState.FLS_ReadingFile, percentage))
				{
					break;
				}
			}
			Console.WriteLine("  cancel={0}", engine->Kernel->RaisePointsFitState(1, 0.02));
			engine->Markup->RaiseNodeMove(1f, 2f, 3f);

			// The view change, the picks and the packets come through the Form's message queue.
			while (deferred < 5)
			{
				// DoEvents runs the queued handlers on this thread, and the short sleep keeps the
				// wait from spinning.
				Application.DoEvents();
				Thread.Sleep(1);
			}
		}
		Console.WriteLine("disposed");
	}
}
