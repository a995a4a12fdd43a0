/*
 * Checks the CADTypes value types against hand-worked numbers: coordinate arithmetic, the
 * tolerance in coordinate equality, vector cross and dot products, normalising, and the two
 * VolumeLimits constructors. A second test writes a CameraView through XmlSerializer, checks the
 * short attribute names and the base64 image, and then reads the view back field for field.
 */
using System.IO;
using System.Xml.Serialization;
using Velvovex;
using Xunit;

namespace Velvovex.Tests
{
	public class CADTypesTests
	{
		[Fact]
		public void GeometryValuesGiveTheRightNumbers()
		{
			CADTypes.Coordinate3D a = new CADTypes.Coordinate3D(1, 2, 3);
			CADTypes.Coordinate3D b = new CADTypes.Coordinate3D(4, 6, 3);
			// The distance from (1,2,3) to (4,6,3) is the square root of 9 + 16 + 0, which is 5.
			Assert.Equal(5.0, a.Distance(b));
			Assert.True(a + b == new CADTypes.Coordinate3D(5, 8, 6));
			Assert.True(b - a == new CADTypes.Coordinate3D(3, 4, 0));
			// The expected value is a with 2 added on each axis.
			Assert.True(new CADTypes.Coordinate3D(a, 2) == new CADTypes.Coordinate3D(3, 4, 5));
			// With offset 3, the coordinate takes array elements 3 to 5.
			Assert.True(new CADTypes.Coordinate3D(new double[] { 0, 0, 0, 7, 8, 9 }, 3) == new CADTypes.Coordinate3D(7, 8, 9));
			double[,] swapXY = { { 0, 1, 0 }, { 1, 0, 0 }, { 0, 0, 1 } };
			// Swapping rows one and two of the identity turns (1,2,3) into (2,1,3).
			Assert.True(new CADTypes.Coordinate3D(swapXY, a) == new CADTypes.Coordinate3D(2, 1, 3));

			// Equality holds within 1E-06 on each axis, and != is its exact negation.
			Assert.True(a == new CADTypes.Coordinate3D(1 + 5E-07, 2, 3));
			Assert.False(a != new CADTypes.Coordinate3D(1 + 5E-07, 2, 3));
			Assert.True(a != new CADTypes.Coordinate3D(1, 2, 3 + 2E-06));

			CADTypes.Vector3D x = new CADTypes.Vector3D(1, 0, 0);
			CADTypes.Vector3D y = new CADTypes.Vector3D(0, 1, 0);
			CADTypes.Vector3D z = x.Cross(y);
			Assert.Equal(new[] { 0.0, 0.0, 1.0 }, new[] { z.DirectionX, z.DirectionY, z.DirectionZ });
			Assert.Equal(-1.0, CADTypes.Vector3D.Cross(y, x).DirectionZ);
			Assert.Equal(32.0, CADTypes.Vector3D.Dot(new CADTypes.Vector3D(1, 2, 3), new CADTypes.Vector3D(4, 5, 6)));
			// Here a coordinate times a vector is their dot product: (1,2,3)·(0,0,1) = 3.
			Assert.Equal(3.0, a * z);
			CADTypes.Vector3D v = new CADTypes.Vector3D(a, b);
			v.Normalise();
			// From a to b is (3,4,0), of length 5, which normalises to (0.6,0.8,0), so five units
			// along it lands on b.
			Assert.True(a + v * 5 == b);
			Assert.False(new CADTypes.Vector3D(0, 0, 0).Valid());

			CADTypes.VolumeLimits box = new CADTypes.VolumeLimits(a, b);
			Assert.Equal(CADTypes.VolumeLimit.VOLLIM_MinMax, box.Type);
			Assert.Equal(new float[] { 1, 2, 3, 4, 6, 3, 0 }, new[] { box.Xmin, box.Ymin, box.Zmin, box.Xmax, box.Ymax, box.Zmax, box.Radius });
			// A radius of 2.5 about a, from z = -1 to z = 9; the X and Y limits stay 0.
			CADTypes.VolumeLimits cylinder = new CADTypes.VolumeLimits(2.5f, a, -1f, 9f);
			Assert.Equal(CADTypes.VolumeLimit.VOLLIM_Radius, cylinder.Type);
			Assert.Equal(new float[] { 2.5f, 1, 2, 3, -1, 9, 0, 0 },
				new[] { cylinder.Radius, cylinder.CentreX, cylinder.CentreY, cylinder.CentreZ, cylinder.Zmin, cylinder.Zmax, cylinder.Xmin, cylinder.Ymax });
		}

		[Fact]
		public void CameraViewIsWrittenWithShortNamesAndReadBack()
		{
			CADTypes.CameraView view = new CADTypes.CameraView
			{
				Valid = true, Position_X = 1.5f, Position_Y = -2f, Position_Z = 3f, Orientation_q0 = 0.5f, Orientation_q1 = 0.25f,
				Orientation_q2 = 0.125f, Orientation_q3 = 1f, Height = 40f, DisplayMode = CADTypes.DisplayMode.DM_Wireframe,
				Transparency = 0.75f, zSer_ImageData = new byte[] { 1, 2, 3 },
			};
			XmlSerializer serializer = new XmlSerializer(typeof(CADTypes.CameraView));
			StringWriter writer = new StringWriter();
			serializer.Serialize(writer, view);
			string xml = writer.ToString();
			Assert.Contains("v=\"true\" X=\"1.5\" Y=\"-2\" Z=\"3\" q0=\"0.5\" q1=\"0.25\" q2=\"0.125\" q3=\"1\" h=\"40\" d=\"DM_Wireframe\" t=\"0.75\"", xml);
			// The bytes 1, 2, 3 encode in base64 as AQID.
			Assert.Contains("<img>AQID</img>", xml);

			CADTypes.CameraView read = (CADTypes.CameraView)serializer.Deserialize(new StringReader(xml));
			Assert.Equal(new object[] { true, 1.5f, -2f, 3f, 0.5f, 0.25f, 0.125f, 1f, 40f, CADTypes.DisplayMode.DM_Wireframe, 0.75f },
				new object[] { read.Valid, read.Position_X, read.Position_Y, read.Position_Z, read.Orientation_q0, read.Orientation_q1,
					read.Orientation_q2, read.Orientation_q3, read.Height, read.DisplayMode, read.Transparency });
			Assert.Equal(new byte[] { 1, 2, 3 }, read.zSer_ImageData);
		}
	}
}
