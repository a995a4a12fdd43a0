/*
 * Drives the CADInterface wrapper against the engine object reached through NativeMethods.Current.
 * The tests check that each part getter hands back one wrapper per part, and that Dispose returns
 * every block taken from OperatorNew and can safely run twice. They also check that kernel
 * progress handlers run during the raise and their cancel flag comes back. Finally, arrows must
 * reach the native markup layer with their ids and defaults, and an annotation node move must
 * arrive with its coordinates.
 */
using System.Collections.Generic;
using System.Drawing;
using Velvovex;
using Xunit;

namespace Velvovex.Tests
{
	public unsafe class EngineTests
	{
		[Fact]
		public void EachPartIsWrappedOnceAndDisposeFreesTheInterfaceOnce()
		{
			// LiveBlocks counts across the whole process, so the check compares with the count
			// taken before this test rather than with zero.
			int blocksBefore = NativeMethods.LiveBlocks;
			CADInterface cad = new CADInterface();
			Assert.True(NativeMethods.Current != null);
			Assert.Same(cad.GetCADKernel(), cad.GetCADKernel());
			Assert.Same(cad.GetCADViewer(), cad.GetCADViewer());
			Assert.Same(cad.GetCADMarkup(), cad.GetCADMarkup());
			Assert.Same(cad.GetCADAnnotation(), cad.GetCADAnnotation());
			Assert.Same(cad.GetCADGeneral(), cad.GetCADGeneral());
			Assert.Same(cad.GetCADProbeLayer(), cad.GetCADProbeLayer());
			// There are four distinct wrappers, one per layer, and none is shared.
			Assert.Equal(4, new HashSet<CADLayer> { cad.GetCADMarkup(), cad.GetCADAnnotation(), cad.GetCADGeneral(), cad.GetCADProbeLayer() }.Count);

			cad.Dispose();
			Assert.True(NativeMethods.Current == null);
			Assert.Equal(blocksBefore, NativeMethods.LiveBlocks);
			// OperatorDelete throws on a block it does not hold, so a second Dispose that freed
			// memory again would fail here.
			cad.Dispose();
			Assert.Equal(blocksBefore, NativeMethods.LiveBlocks);

			// Parts asked for after Dispose wrap no engine and hand it nothing.
			CADInterface disposed = new CADInterface();
			disposed.Dispose();
			Assert.NotNull(disposed.GetCADKernel());
			Assert.NotNull(disposed.GetCADMarkup());
		}

		[Fact]
		public void KernelProgressArrivesAndCancelGoesBack()
		{
			using (CADInterface cad = new CADInterface())
			{
				GeometryEngine kernel = cad.GetCADKernel();
				VelvovexCAD.GeometryEngine* engine = NativeMethods.Current->Kernel;
				// This is false before any handler is added: the fit callback is already
				// registered, and with no handler the cancel flag stays false.
				Assert.False(engine->RaisePointsFitState(1, 0.5));

				var seen = new List<string>();
				kernel.FileLoadStateEvent += (CADTypes.FileLoadState state, int percentage, ref bool cancel) =>
				{
					seen.Add(state + " " + percentage);
					cancel = percentage >= 50;
				};
				kernel.PointsFitStateEvent += (int iteration, double rms, ref bool cancel) =>
				{
					seen.Add(iteration + " " + rms);
					cancel = rms < 0.01;
				};

				Assert.False(engine->RaiseFileLoadState((int)CADTypes.FileLoadState.FLS_ReadingFile, 20));
				// Each handler cancels at its own threshold: 50 per cent or more for the load, and
				// an RMS below 0.01 for the fit.
				Assert.True(engine->RaiseFileLoadState((int)CADTypes.FileLoadState.FLS_CreatingModel, 50));
				Assert.False(engine->RaisePointsFitState(3, 0.25));
				Assert.True(engine->RaisePointsFitState(4, 0.005));
				// The order shows that each handler ran inside its raise call.
				Assert.Equal(new[] { "FLS_ReadingFile 20", "FLS_CreatingModel 50", "3 0.25", "4 0.005" }, seen);
			}
		}

		[Fact]
		public void ArrowsReachTheNativeLayerAndTheirIdsComeBack()
		{
			using (CADInterface cad = new CADInterface())
			{
				CADLayer markup = cad.GetCADMarkup();
				VelvovexCAD.Layer* layer = NativeMethods.Current->Markup;
				CADTypes.Coordinate3D start = new CADTypes.Coordinate3D(1, 2, 3);
				CADTypes.Coordinate3D end = new CADTypes.Coordinate3D(4, 5, 6);
				CADTypes.Coordinate3D[] points = { start, end, new CADTypes.Coordinate3D(7, 8, 9) };

				Assert.Equal(1, markup.AddArrow(ref points, Color.Red, 2.0, CADTypes.MarkupPosition.MP_End));
				Assert.Equal(2, markup.AddArrow(ref points, Color.Blue, 1.5, CADTypes.MarkupPosition.MP_Mid, 0.5, 0.3));
				Assert.Equal(3, markup.AddArrow(ref start, ref end, Color.Green, 3.0, CADTypes.MarkupPosition.MP_Start));
				Assert.Equal(4, markup.AddArrow(ref start, ref end, Color.Black, 1.0, CADTypes.MarkupPosition.MP_None, 0.1, 0.9));

				VelvovexCAD.Arrow first = layer->GetArrow(1);
				// The three-point arrow is flattened to three doubles per point, in order.
				Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, first.Points);
				// A head size of 0.25 and a ratio of 0.8 are what the overloads without those
				// arguments pass; the colour goes over as its ARGB value.
				Assert.Equal(new object[] { Color.Red.ToArgb(), 2.0, (int)CADTypes.MarkupPosition.MP_End, 0.25, 0.8 },
					new object[] { first.Colour, first.LineWidth, first.ArrowPosition, first.ArrowHeadSize, first.ArrowHeadRatio });
				Assert.Equal(new object[] { 0.5, 0.3 }, new object[] { layer->GetArrow(2).ArrowHeadSize, layer->GetArrow(2).ArrowHeadRatio });
				VelvovexCAD.Arrow third = layer->GetArrow(3);
				// The two-point overload sends just the start and the end.
				Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6 }, third.Points);
				Assert.Equal(new object[] { (int)CADTypes.MarkupPosition.MP_Start, 0.25, 0.8 },
					new object[] { third.ArrowPosition, third.ArrowHeadSize, third.ArrowHeadRatio });
				Assert.Equal(new object[] { 0.1, 0.9 }, new object[] { layer->GetArrow(4).ArrowHeadSize, layer->GetArrow(4).ArrowHeadRatio });
			}
		}

		[Fact]
		public void MovedNodesAreRaisedWithTheEngineCoordinates()
		{
			using (CADInterface cad = new CADInterface())
			{
				string seen = null;
				cad.GetCADAnnotation().NodeMoveEvent += (x, y, z) => seen = x + " " + y + " " + z;
				NativeMethods.Current->Annotation->RaiseNodeMove(1.5f, -2f, 8f);
				Assert.Equal("1.5 -2 8", seen);
			}
		}
	}
}
