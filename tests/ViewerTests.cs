/*
 * Tests the viewer wrapper's events by calling the engine's viewer callbacks directly and watching
 * what the handlers receive. xUnit builds a new instance for each test, so the constructor and
 * Dispose give every test its own Form, a CADInterface, a viewer initialised on the Form's handle,
 * and a pointer to the engine's viewer. Keyboard, location, mouse and file load events reach their
 * handlers inside the raise call, and their out values come back at once. View changes, picks and
 * DME packets arrive later on the thread that owns the Form, so those tests pump messages with
 * PumpUntil.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Velvovex;
using Xunit;

// The stand-in engine is one process-wide object, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velvovex.Tests
{
	/// <summary>
	/// A viewer initialised on a Form whose handle exists, as a host application sets it up.
	/// </summary>
	public unsafe class ViewerTests : IDisposable
	{
		private readonly Form _form = new Form();
		private readonly CADInterface _cad = new CADInterface();
		private readonly CADViewer _viewer;
		/// <summary>
		/// Points into memory owned by _cad, and stays valid only until Dispose frees the
		/// CADInterface.
		/// </summary>
		private readonly VelvovexCAD.CADViewerInterface* _engine;

		public ViewerTests()
		{
			_viewer = _cad.GetCADViewer();
			_viewer.Initialise("Inspection", _form, _form.Handle);
			// Read after _cad is built, and the tests run one at a time, so Current is this test's
			// interface.
			_engine = NativeMethods.Current->Viewer;
		}

		public void Dispose()
		{
			// After this call, _engine no longer points at live memory.
			_cad.Dispose();
			_form.Dispose();
		}

		/// <summary>
		/// Pumps the message queue on the calling thread until the condition holds or ten seconds
		/// pass. The last assert checks the condition once more, so a late arrival still passes and
		/// a timeout fails the test.
		/// </summary>
		internal static void PumpUntil(Func<bool> arrived)
		{
			DateTime deadline = DateTime.UtcNow.AddSeconds(10);
			while (!arrived() && DateTime.UtcNow < deadline)
			{
				Application.DoEvents();
				Thread.Sleep(1);
			}
			Assert.True(arrived());
		}

		[Fact]
		public void InputIsRaisedOnTheCallingThreadAndHandledGoesBack()
		{
			// Both values were handed to the engine by Initialise in the constructor.
			Assert.Equal("Inspection", _engine->AppName);
			Assert.Equal(_form.Handle, _engine->ParentWindow);
			string seen = null;
			// The later handlers append to seen, so the raise order below fixes the expected
			// string.
			_viewer.KeyboardEvent += (key, modifiers, pressed) => seen = key + " " + modifiers + " " + pressed;
			_viewer.LocationEvent += (x, y) => seen += " at " + x + "," + y;
			_viewer.MouseButtonEvent += (int x, int y, CADTypes.MouseButtonValue button, bool pressed,
				CADTypes.KeyState modifiers, CADTypes.ClickObject clickObject, ref int handled) =>
			{
				seen += " " + button + " " + pressed + " " + modifiers + " " + clickObject + " " + x + "," + y;
				handled = 1;
			};

			_engine->RaiseKeyboard((int)CADTypes.KeyValue.KEY_A, (int)CADTypes.KeyState.KEYSTATE_Ctl, true);
			_engine->RaiseLocation(120, -4);
			int handledByHost = _engine->RaiseMouseButton(7, 9, (int)CADTypes.MouseButtonValue.MOUSEBUTTON_2, false,
				(int)CADTypes.KeyState.KEYSTATE_Alt, (int)CADTypes.ClickObject.CO_NAVCUBE);

			// The raw ints come back as enum names, and pressed is sent as a byte and read back as
			// a bool.
			Assert.Equal("KEY_A KEYSTATE_Ctl True at 120,-4 MOUSEBUTTON_2 False KEYSTATE_Alt CO_NAVCUBE 7,9", seen);
			// RaiseMouseButton returns what the handler wrote through its ref parameter.
			Assert.Equal(1, handledByHost);
		}

		[Fact]
		public void LoadProgressArrivesAndCancelGoesBack()
		{
			// With no handler attached yet, cancel keeps its starting value of false.
			Assert.False(_engine->RaiseFileLoadState((int)CADTypes.FileLoadState.FLS_Meshing, 80));

			var seen = new List<string>();
			_viewer.FileLoadStateEvent += (CADTypes.FileLoadState state, int percentage, ref bool cancel) =>
			{
				seen.Add(state + " " + percentage);
				cancel = percentage >= 50;
			};
			Assert.False(_engine->RaiseFileLoadState((int)CADTypes.FileLoadState.FLS_ReadingFile, 10));
			// A value of 50 meets the handler's threshold, so this step asks for a cancel; 10 did
			// not.
			Assert.True(_engine->RaiseFileLoadState((int)CADTypes.FileLoadState.FLS_Meshing, 50));
			Assert.Equal(new[] { "FLS_ReadingFile 10", "FLS_Meshing 50" }, seen);
		}

		[Fact]
		public void ViewChangesAndPickedPointsArriveLaterOnTheUIThread()
		{
			// This thread created the Form, so it is the thread the deferred events must come back
			// on.
			int uiThread = Thread.CurrentThread.ManagedThreadId;
			string view = null, point = null;
			int viewThread = 0, pointThread = 0;
			_viewer.ViewChangeEvent += (state, changes) =>
			{
				view = state + " " + changes;
				viewThread = Thread.CurrentThread.ManagedThreadId;
			};
			_viewer.PickedPointEvent += (x, y, z, i, j, k, r, pressed, faceId) =>
			{
				point = string.Join(" ", x, y, z, i, j, k, r, pressed, faceId);
				pointThread = Thread.CurrentThread.ManagedThreadId;
			};

			Thread engineThread = new Thread(() =>
			{
				_engine->RaiseViewChange((int)CADTypes.ViewChangeState.VCS_Completed, (int)CADTypes.ViewChanges.VC_Scale);
				_engine->RaisePickedPoint(1.5f, -2f, 3.25f, 0f, 0f, 1f, 0.5f, true, 42);
			});
			engineThread.Start();
			// Join makes both raise calls finish before the checks below.
			engineThread.Join();
			// Both values are still null after the raises have returned, so neither handler ran on
			// the engine thread or during the calls.
			Assert.Null(view);
			Assert.Null(point);

			// Pumping here runs both handlers, and the thread ids show they ran on this thread.
			PumpUntil(() => view != null && point != null);
			Assert.Equal("VCS_Completed VC_Scale", view);
			Assert.Equal("1.5 -2 3.25 0 0 1 0.5 True 42", point);
			Assert.Equal(uiThread, viewThread);
			Assert.Equal(uiThread, pointThread);
		}

		[Fact]
		public void PickedShapeDetailsArriveCopied()
		{
			bool selected = false;
			CADShapeDetails details = null;
			_viewer.PickedShapeEvent += (s, d) => { selected = s; details = d; };

			VelvovexCAD.ShapeDetails native = new VelvovexCAD.ShapeDetails();
			native.Type = (int)CADShapeDetails.ShapeType.Shape_Cone;
			native.FaceId = 12;
			native.Radius = 4.5;
			native.Length = 30;
			native.Angle = 0.25;
			native.MaxCurv = 0.2;
			for (int i = 0; i < 3; i++)
			{
				// Each array gets its own run of values (1 to 3, 11 to 13, and so on), so a
				// swapped field would show.
				native.Normal[i] = i + 1;
				native.Origin[i] = i + 11;
				native.Direction[i] = i + 21;
				native.Apex[i] = i + 31;
				native.CurvDir[i] = i + 41;
				native.PickedPoint[i] = i + 51;
			}
			_engine->RaisePickedShape(true, &native);
			// Changed after the raise but before the handler runs; the 4.5 checked below shows the
			// wrapper copied the struct during the call.
			native.Radius = 0;

			PumpUntil(() => details != null);
			Assert.True(selected);
			Assert.Equal(CADShapeDetails.ShapeType.Shape_Cone, details.Type);
			Assert.Equal(new object[] { 12, 4.5, 30.0, 0.25, 0.2 },
				new object[] { details.FaceId, details.Radius, details.Length, details.Angle, details.MaxCurv });
			Assert.Equal(new double[] { 1, 2, 3 }, details.Normal);
			Assert.Equal(new double[] { 11, 12, 13 }, details.Origin);
			Assert.Equal(new double[] { 21, 22, 23 }, details.Direction);
			Assert.Equal(new double[] { 31, 32, 33 }, details.Apex);
			Assert.Equal(new double[] { 41, 42, 43 }, details.CurvDir);
			Assert.Equal(new double[] { 51, 52, 53 }, details.PickedPoint);
		}

		[Fact]
		public void DMEPacketsArriveAsTheirClassesWithTheirFields()
		{
			var packets = new List<DMEInterface.DMEPacket_Base>();
			// The handler adds packets in arrival order, which the index checks below rely on.
			_viewer.DMEInterfaceEvent += packets.Add;

			VelvovexCAD.DMEPacket_Update update = new VelvovexCAD.DMEPacket_Update();
			update.Header.PacketType = VelvovexCAD.DMEPacketType.DME_UPDATESTATE;
			for (int i = 0; i < 3; i++)
			{
				update.Position[i] = 10 + i;
				update.ApproachVector[i] = i == 2 ? -1 : 0;
				update.MaxCurvDir[i] = i;
			}
			update.Buttons = (int)DMEInterface.ButtonStates.BUTTONSTATE_TakePoint;
			update.MaxCurvature = 0.125;
			VelvovexCAD.DMEPacket_Open open = new VelvovexCAD.DMEPacket_Open();
			open.Header.PacketType = VelvovexCAD.DMEPacketType.DME_DIALOGOPEN;
			VelvovexCAD.DMEPacket_Close close = new VelvovexCAD.DMEPacket_Close();
			close.Header.PacketType = VelvovexCAD.DMEPacketType.DME_DIALOGCLOSE;
			VelvovexCAD.DMEPacket_AppCommand command = new VelvovexCAD.DMEPacket_AppCommand();
			command.Header.PacketType = VelvovexCAD.DMEPacketType.DME_APPLICATIONCOMMAND;
			VelvovexCAD.DMEPacket_XYAlignment alignment = new VelvovexCAD.DMEPacket_XYAlignment();
			alignment.Header.PacketType = VelvovexCAD.DMEPacketType.DME_XYALIGNMENT;
			alignment.Command = (int)DMEInterface.XYAlignmentCommand.XYAlignment_New;
			for (int i = 0; i < 3; i++)
			{
				alignment.Origin[i] = i;
				alignment.XCoordinate[i] = 100 + i;
				alignment.YCoordinate[i] = 200 + i;
			}
			VelvovexCAD.DMEPacket_Base unknown = new VelvovexCAD.DMEPacket_Base();
			// A type outside the enum, to see what the wrapper makes of it.
			unknown.PacketType = (VelvovexCAD.DMEPacketType)99;

			_engine->RaiseDMEInterface(&update.Header);
			_engine->RaiseDMEInterface(&open.Header);
			_engine->RaiseDMEInterface(&close.Header);
			// The strings are pinned only for this block, yet they are read after pumping, so the
			// wrapper must copy them during the raise.
			fixed (char* name = "ProbeChange")
			fixed (char* args = "T1A0B0")
			{
				command.Command = name;
				command.Args = args;
				_engine->RaiseDMEInterface(&command.Header);
			}
			_engine->RaiseDMEInterface(&alignment.Header);
			_engine->RaiseDMEInterface(&unknown);

			PumpUntil(() => packets.Count == 6);
			// Packets arrive in the order they were raised, each as the class for its type.
			var receivedUpdate = Assert.IsType<DMEInterface.DMEPacket_Update>(packets[0]);
			Assert.Equal(DMEInterface.DMEPacketType.DMEPKT_Update, receivedUpdate.PacketType);
			Assert.Equal(new double[] { 10, 11, 12 }, receivedUpdate.Position);
			Assert.Equal(new double[] { 0, 0, -1 }, receivedUpdate.ApproachVector);
			Assert.Equal(new double[] { 0, 1, 2 }, receivedUpdate.MaxCurvDir);
			Assert.Equal(DMEInterface.ButtonStates.BUTTONSTATE_TakePoint, receivedUpdate.Buttons);
			Assert.Equal(0.125, receivedUpdate.MaxCurvature);
			Assert.Equal(DMEInterface.DMEPacketType.DMEPKT_Open, Assert.IsType<DMEInterface.DMEPacket_Open>(packets[1]).PacketType);
			Assert.Equal(DMEInterface.DMEPacketType.DMEPKT_Close, Assert.IsType<DMEInterface.DMEPacket_Close>(packets[2]).PacketType);
			var receivedCommand = Assert.IsType<DMEInterface.DMEPacket_AppCommand>(packets[3]);
			Assert.Equal(DMEInterface.DMEPacketType.DMEPKT_AppCmd, receivedCommand.PacketType);
			Assert.Equal("ProbeChange T1A0B0", receivedCommand.Command + " " + receivedCommand.Args);
			var receivedAlignment = Assert.IsType<DMEInterface.DMEPacket_XYAlignment>(packets[4]);
			Assert.Equal(DMEInterface.DMEPacketType.DMEPKT_XYAlignment, receivedAlignment.PacketType);
			Assert.Equal(DMEInterface.XYAlignmentCommand.XYAlignment_New, receivedAlignment.Command);
			Assert.Equal(new double[] { 0, 1, 2 }, receivedAlignment.Origin);
			Assert.Equal(new double[] { 100, 101, 102 }, receivedAlignment.XCoordinate);
			Assert.Equal(new double[] { 200, 201, 202 }, receivedAlignment.YCoordinate);
			// The unknown type comes through as the base class itself, not a subclass.
			Assert.Equal(typeof(DMEInterface.DMEPacket_Base), packets[5].GetType());

			// A packet of this interface is valid for its id alone; the empty packet has no signature.
			Assert.True(packets[1].IsValid(DMEInterface.InterfaceId));
			Assert.False(packets[1].IsValid(8211));
			Assert.False(packets[5].IsValid(DMEInterface.InterfaceId));
		}
	}
}
