/*
 * Plain value types, enums and option records shared with the CAD wrapper. Coordinate3D and
 * Vector3D carry the geometry arithmetic: coordinates compare within a tolerance of 1E-06 per
 * axis, and vectors support dot and cross products. Multiplying a vector by a scalar yields a
 * Coordinate3D, so a point plus a scaled direction gives another point. VolumeLimits picks its
 * kind by constructor and zeroes the fields the other kind uses. The remaining structs and
 * CameraView are field groups, and CameraView is laid out for XmlSerializer with short attribute
 * names.
 */
using System;
using System.Drawing;
namespace Velvovex
{
	public class CADTypes
	{
		public struct Coordinate2D
		{
			public double X;

			public double Y;

			public Coordinate2D(double xval, double yval)
			{
				X = xval;
				Y = yval;
			}
		}

		public struct Coordinate3D
		{
			public double X;

			public double Y;

			public double Z;

			/// <summary>
			/// Multiplies a 3x3 row-major matrix by rhs: row r of lhs dotted with (X, Y, Z) gives
			/// component r. With the identity matrix the result equals rhs; with rows (0,-1,0),
			/// (1,0,0), (0,0,1), the point (1,0,0) maps to (0,1,0). lhs must be at least 3x3.
			/// </summary>
			public Coordinate3D(double[,] lhs, Coordinate3D rhs)
			{
				X = lhs[0, 0] * rhs.X + lhs[0, 1] * rhs.Y + lhs[0, 2] * rhs.Z;
				Y = lhs[1, 0] * rhs.X + lhs[1, 1] * rhs.Y + lhs[1, 2] * rhs.Z;
				Z = lhs[2, 0] * rhs.X + lhs[2, 1] * rhs.Y + lhs[2, 2] * rhs.Z;
			}

			/// <summary>
			/// Adds the same scalar to all three axes, e.g. (1,2,3) with offset 0.5 gives
			/// (1.5,2.5,3.5); it does not move the point along any direction.
			/// </summary>
			public Coordinate3D(Coordinate3D other, double offset)
			{
				X = other.X + offset;
				Y = other.Y + offset;
				Z = other.Z + offset;
			}

			/// <summary>
			/// Reads three consecutive values starting at index, so a flat array of xyz triples
			/// holds point n at index 3n. If index + 2 is past the end, this throws
			/// IndexOutOfRangeException.
			/// </summary>
			public Coordinate3D(double[] coords, int index)
			{
				X = coords[index];
				Y = coords[index + 1];
				Z = coords[index + 2];
			}

			public Coordinate3D(double[] coords)
			{
				X = coords[0];
				Y = coords[1];
				Z = coords[2];
			}

			public Coordinate3D(double xval, double yval, double zval, double offset)
			{
				X = xval + offset;
				Y = yval + offset;
				Z = zval + offset;
			}

			public Coordinate3D(double xval, double yval, double zval)
			{
				X = xval;
				Y = yval;
				Z = zval;
			}

			/// <summary>
			/// Euclidean distance; from (0,0,0) to (3,4,0) it is 5.
			/// </summary>
			public double Distance(Coordinate3D fromCoordinate)
			{
				return Math.Sqrt(Math.Pow(Y - fromCoordinate.Y, 2.0) + Math.Pow(X - fromCoordinate.X, 2.0) + Math.Pow(Z - fromCoordinate.Z, 2.0));
			}

			public static Coordinate3D operator +(Coordinate3D lhs, Coordinate3D rhs)
			{
				Coordinate3D result = default(Coordinate3D);
				result.X = lhs.X + rhs.X;
				result.Y = lhs.Y + rhs.Y;
				result.Z = lhs.Z + rhs.Z;
				return result;
			}

			public static Coordinate3D operator -(Coordinate3D lhs, Coordinate3D rhs)
			{
				Coordinate3D result = default(Coordinate3D);
				result.X = lhs.X - rhs.X;
				result.Y = lhs.Y - rhs.Y;
				result.Z = lhs.Z - rhs.Z;
				return result;
			}

			/// <summary>
			/// Dot product of the point taken as a vector from the origin; with a unit vector it
			/// gives the signed length of the point's projection onto that direction.
			/// </summary>
			public static double operator *(Coordinate3D lhs, Vector3D rhs)
			{
				return lhs.X * rhs.DirectionX + lhs.Y * rhs.DirectionY + lhs.Z * rhs.DirectionZ;
			}

			/// <summary>
			/// Equal when every axis differs by less than 1E-06, so (0,0,0) and (5E-07,0,0) compare
			/// equal. The test is not transitive: a equals b and b equals c can both hold while a
			/// and c differ.
			/// </summary>
			public static bool operator ==(Coordinate3D lhs, Coordinate3D rhs)
			{
				if (Math.Abs(lhs.X - rhs.X) < 1E-06 && Math.Abs(lhs.Y - rhs.Y) < 1E-06 && Math.Abs(lhs.Z - rhs.Z) < 1E-06)
				{
					return true;
				}
				return false;
			}

			/// <summary>
			/// Exact negation of ==, using the same per-axis tolerance.
			/// </summary>
			public static bool operator !=(Coordinate3D lhs, Coordinate3D rhs)
			{
				if (Math.Abs(lhs.X - rhs.X) < 1E-06 && Math.Abs(lhs.Y - rhs.Y) < 1E-06 && Math.Abs(lhs.Z - rhs.Z) < 1E-06)
				{
					return false;
				}
				return true;
			}
		}

		public struct Vector3D
		{
			public double DirectionX;

			public double DirectionY;

			public double DirectionZ;

			/// <summary>
			/// Direction from c1 to c2, not normalised: (1,1,1) to (4,5,1) gives (3,4,0), which has
			/// length 5.
			/// </summary>
			public Vector3D(Coordinate3D c1, Coordinate3D c2)
			{
				DirectionX = c2.X - c1.X;
				DirectionY = c2.Y - c1.Y;
				DirectionZ = c2.Z - c1.Z;
			}

			public Vector3D(double[] coords, int index)
			{
				DirectionX = coords[index];
				DirectionY = coords[index + 1];
				DirectionZ = coords[index + 2];
			}

			public Vector3D(double[] coords)
			{
				DirectionX = coords[0];
				DirectionY = coords[1];
				DirectionZ = coords[2];
			}

			public Vector3D(double ival, double jval, double kval)
			{
				DirectionX = ival;
				DirectionY = jval;
				DirectionZ = kval;
			}

			/// <summary>
			/// Compares each component with exact zero and no tolerance, so a vector with any
			/// nonzero component, however small, counts as valid.
			/// </summary>
			public bool Valid()
			{
				if (DirectionX == 0.0 && DirectionY == 0.0 && DirectionZ == 0.0)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Scales the vector in place to length 1, e.g. (3,4,0) becomes (0.6,0.8,0). A zero
			/// vector divides 0 by 0 and leaves NaN components, so Valid can be checked first.
			/// Because this is a struct method, calling it on a copy changes only the copy.
			/// </summary>
			public void Normalise()
			{
				double length = Math.Sqrt(DirectionX * DirectionX + DirectionY * DirectionY + DirectionZ * DirectionZ);
				DirectionX /= length;
				DirectionY /= length;
				DirectionZ /= length;
			}

			/// <summary>
			/// Right-handed cross product: (1,0,0) crossed with (0,1,0) gives (0,0,1), and swapping
			/// the operands negates the result. The static overload below computes the same value.
			/// </summary>
			public Vector3D Cross(Vector3D v2)
			{
				Vector3D result = default(Vector3D);
				result.DirectionX = DirectionY * v2.DirectionZ - DirectionZ * v2.DirectionY;
				result.DirectionY = DirectionZ * v2.DirectionX - DirectionX * v2.DirectionZ;
				result.DirectionZ = DirectionX * v2.DirectionY - DirectionY * v2.DirectionX;
				return result;
			}

			public static Vector3D Cross(Vector3D v1, Vector3D v2)
			{
				Vector3D result = default(Vector3D);
				result.DirectionX = v1.DirectionY * v2.DirectionZ - v1.DirectionZ * v2.DirectionY;
				result.DirectionY = v1.DirectionZ * v2.DirectionX - v1.DirectionX * v2.DirectionZ;
				result.DirectionZ = v1.DirectionX * v2.DirectionY - v1.DirectionY * v2.DirectionX;
				return result;
			}

			public static double Dot(Vector3D v1, Vector3D v2)
			{
				return v1 * v2;
			}

			public double Dot(Vector3D v2)
			{
				return this * v2;
			}

			/// <summary>
			/// Dot product, used by both Dot overloads; (1,2,3) with (4,5,6) gives 4 + 10 + 18 =
			/// 32.
			/// </summary>
			public static double operator *(Vector3D lhs, Vector3D rhs)
			{
				return lhs.DirectionX * rhs.DirectionX + lhs.DirectionY * rhs.DirectionY + lhs.DirectionZ * rhs.DirectionZ;
			}

			/// <summary>
			/// Scales the vector and returns it as a Coordinate3D, so p + v * t is the point at
			/// distance t times the length of v from p along v. For example, (0,0,1) * 2.5 gives
			/// (0,0,2.5).
			/// </summary>
			public static Coordinate3D operator *(Vector3D lhs, double val)
			{
				Coordinate3D result = default(Coordinate3D);
				result.X = lhs.DirectionX * val;
				result.Y = lhs.DirectionY * val;
				result.Z = lhs.DirectionZ * val;
				return result;
			}

			/// <summary>
			/// Returns a reversed copy and leaves this vector unchanged.
			/// </summary>
			public Vector3D Negative()
			{
				Vector3D result = default(Vector3D);
				result.DirectionX = -DirectionX;
				result.DirectionY = -DirectionY;
				result.DirectionZ = -DirectionZ;
				return result;
			}
		}

		public enum AxisCrossPosition
		{
			AC_BOTTOM_RIGHT,
			AC_BOTTOM_LEFT,
			AC_TOP_LEFT,
			AC_TOP_RIGHT
		}

		public enum CADError
		{
			CADERROR_OK,
			CADERROR_Error,
			CADERROR_NotFound,
			CADERROR_ComputationError,
			CADERROR_InvalidVector,
			CADERROR_Timeout,
			CADERROR_UserAborted,
			CADERROR_NoPointsToFit,
			CADERROR_InvalidPointsFitMode,
			CADERROR_PointsFitDataNotAvailable
		}

		public enum ClickObject
		{
			CO_BACKGROUND,
			CO_MODEL,
			CO_NAVCUBE
		}

		public enum DMEInterfaceState
		{
			DIF_Off,
			DIF_OnWithProbeEnabled,
			DIF_OnWithProbeDisabled
		}

		/// <summary>
		/// DM_NUM_MODES is 4, the count of real modes from DM_Shaded (0) to DM_Points (3);
		/// DM_Undefined sits outside that range at -1.
		/// </summary>
		public enum DisplayMode
		{
			DM_Undefined = -1,
			DM_Shaded,
			DM_Flatlines,
			DM_Wireframe,
			DM_Points,
			DM_NUM_MODES
		}

		/// <summary>
		/// Each value is a single bit, so kinds combine: ENTITY_Face | ENTITY_Edge is 3, and
		/// ENTITY_None (0) means no kind.
		/// </summary>
		[Flags]
		public enum EntityType
		{
			ENTITY_None = 0,
			ENTITY_Face = 1,
			ENTITY_Edge = 2,
			ENTITY_Vertex = 4
		}

		public enum FileLoadState
		{
			FLS_Idle,
			FLS_ReadingFile,
			FLS_CreatingModel,
			FLS_Meshing,
			FLS_ImportDone,
			FLS_RenderingModel,
			FLS_RenderingDone,
			FLS_Error,
			FLS_UserAborted
		}

		public enum ImageBackgroundType
		{
			IB_Current,
			IB_White,
			IB_Black,
			IB_Transparent
		}

		/// <summary>
		/// Values are distinct bits, so modifiers can be combined with bitwise OR, e.g. Shift with
		/// Ctl is 3. The enum has no [Flags] attribute, so ToString of a combination prints the
		/// number.
		/// </summary>
		public enum KeyState
		{
			KEYSTATE_None = 0,
			KEYSTATE_Shift = 1,
			KEYSTATE_Ctl = 2,
			KEYSTATE_Alt = 4
		}

		/// <summary>
		/// Digits and letters use their ASCII codes: digits 48 to 57 and lowercase letters 97 to
		/// 122. Several names share a value: KEY_PRIOR and KEY_PAGE_UP, KEY_NEXT and KEY_PAGE_DOWN,
		/// KEY_ENTER and KEY_RETURN, KEY_PAD_SPACE and KEY_PAD_ENTER, KEY_PAD_INSERT and KEY_PAD_0,
		/// and KEY_PAD_PERIOD and KEY_PAD_DELETE. Each such pair compares equal and cannot be told
		/// apart after conversion from a number.
		/// </summary>
		public enum KeyValue
		{
			KEY_ANY = 0,
			KEY_UNDEFINED = 1,
			KEY_LEFT_SHIFT = 65505,
			KEY_RIGHT_SHIFT = 65506,
			KEY_LEFT_CONTROL = 65507,
			KEY_RIGHT_CONTROL = 65508,
			KEY_LEFT_ALT = 65513,
			KEY_RIGHT_ALT = 65514,
			KEY_NUMBER_0 = 48,
			KEY_NUMBER_1 = 49,
			KEY_NUMBER_2 = 50,
			KEY_NUMBER_3 = 51,
			KEY_NUMBER_4 = 52,
			KEY_NUMBER_5 = 53,
			KEY_NUMBER_6 = 54,
			KEY_NUMBER_7 = 55,
			KEY_NUMBER_8 = 56,
			KEY_NUMBER_9 = 57,
			KEY_A = 97,
			KEY_B = 98,
			KEY_C = 99,
			KEY_D = 100,
			KEY_E = 101,
			KEY_F = 102,
			KEY_G = 103,
			KEY_H = 104,
			KEY_I = 105,
			KEY_J = 106,
			KEY_K = 107,
			KEY_L = 108,
			KEY_M = 109,
			KEY_N = 110,
			KEY_O = 111,
			KEY_P = 112,
			KEY_Q = 113,
			KEY_R = 114,
			KEY_S = 115,
			KEY_T = 116,
			KEY_U = 117,
			KEY_V = 118,
			KEY_W = 119,
			KEY_X = 120,
			KEY_Y = 121,
			KEY_Z = 122,
			KEY_HOME = 65360,
			KEY_LEFT_ARROW = 65361,
			KEY_UP_ARROW = 65362,
			KEY_RIGHT_ARROW = 65363,
			KEY_DOWN_ARROW = 65364,
			KEY_PAGE_UP = 65365,
			KEY_PAGE_DOWN = 65366,
			KEY_END = 65367,
			KEY_PRIOR = 65365,
			KEY_NEXT = 65366,
			KEY_PAD_ENTER = 65421,
			KEY_PAD_F1 = 65425,
			KEY_PAD_F2 = 65426,
			KEY_PAD_F3 = 65427,
			KEY_PAD_F4 = 65428,
			KEY_PAD_0 = 65438,
			KEY_PAD_1 = 65436,
			KEY_PAD_2 = 65433,
			KEY_PAD_3 = 65435,
			KEY_PAD_4 = 65430,
			KEY_PAD_5 = 65437,
			KEY_PAD_6 = 65432,
			KEY_PAD_7 = 65429,
			KEY_PAD_8 = 65431,
			KEY_PAD_9 = 65434,
			KEY_PAD_ADD = 65451,
			KEY_PAD_SUBTRACT = 65453,
			KEY_PAD_MULTIPLY = 65450,
			KEY_PAD_DIVIDE = 65455,
			KEY_PAD_SPACE = 65421,
			KEY_PAD_TAB = 65417,
			KEY_PAD_INSERT = 65438,
			KEY_PAD_DELETE = 65439,
			KEY_PAD_PERIOD = 65439,
			KEY_F1 = 65470,
			KEY_F2 = 65471,
			KEY_F3 = 65472,
			KEY_F4 = 65473,
			KEY_F5 = 65474,
			KEY_F6 = 65475,
			KEY_F7 = 65476,
			KEY_F8 = 65477,
			KEY_F9 = 65478,
			KEY_F10 = 65479,
			KEY_F11 = 65480,
			KEY_F12 = 65481,
			KEY_BACKSPACE = 65288,
			KEY_TAB = 65289,
			KEY_RETURN = 65293,
			KEY_ENTER = 65293,
			KEY_PAUSE = 65299,
			KEY_SCROLL_LOCK = 65300,
			KEY_ESCAPE = 65307,
			KEY_DELETE = 65535,
			KEY_PRINT = 65377,
			KEY_INSERT = 65379,
			KEY_NUM_LOCK = 65407,
			KEY_CAPS_LOCK = 65509,
			KEY_SHIFT_LOCK = 65510,
			KEY_SPACE = 32,
			KEY_APOSTROPHE = 39,
			KEY_COMMA = 44,
			KEY_MINUS = 45,
			KEY_PERIOD = 46,
			KEY_SLASH = 47,
			KEY_SEMICOLON = 59,
			KEY_EQUAL = 61,
			KEY_BRACKETLEFT = 91,
			KEY_BACKSLASH = 92,
			KEY_BRACKETRIGHT = 93,
			KEY_GRAVE = 96
		}

		public enum MarkupPosition
		{
			MP_None,
			MP_Start,
			MP_End,
			MP_Mid
		}

		public enum MouseButtonValue
		{
			MOUSEBUTTON_Any,
			MOUSEBUTTON_1,
			MOUSEBUTTON_2,
			MOUSEBUTTON_3,
			MOUSEBUTTON_4,
			MOUSEBUTTON_5
		}

		/// <summary>
		/// MM_NUM_MODES is 4 and counts MM_NONE as well as the three active modes.
		/// </summary>
		public enum MouseMode
		{
			MM_NONE,
			MM_ROTATE,
			MM_PAN,
			MM_ZOOM,
			MM_NUM_MODES
		}

		public enum PointDisplayOptions
		{
			PDO_ClosestPoint,
			PDO_ActualPoint,
			PDO_ActualAndClosestPoints
		}

		public enum SceneType
		{
			SCNTYPE_ALL,
			SCNTYPE_CADFILE,
			SCNTYPE_CADOUTPUT
		}

		public enum SurfacesType
		{
			SURFACE_Plane,
			SURFACE_Cylinder,
			SURFACE_Cone,
			SURFACE_Sphere,
			SURFACE_Torus,
			SURFACE_BezierSurface,
			SURFACE_BSplineSurface,
			SURFACE_SurfaceOfRevolution,
			SURFACE_SurfaceOfExtrusion,
			SURFACE_OffsetSurface,
			SURFACE_OtherSurface
		}

		public enum ViewChangeState
		{
			VCS_Started,
			VCS_Completed,
			VCS_InProgress
		}

		public enum ViewChanges
		{
			VC_None,
			VC_Scale,
			VC_Position,
			VC_Size
		}

		/// <summary>
		/// VM_CADFile and VM_CADOutput are 0 and 1, so VM_NUM_MODES is 2. VM_None (-1) and VM_All
		/// (-3) lie outside that range, and -2 has no name.
		/// </summary>
		public enum VisualisationMode
		{
			VM_All = -3,
			VM_None = -1,
			VM_CADFile,
			VM_CADOutput,
			VM_NUM_MODES
		}

		public enum VolumeLimit
		{
			VOLLIM_None,
			VOLLIM_MinMax,
			VOLLIM_Radius
		}

		public enum WritePointsMode
		{
			WPM_NotJoined,
			WPM_JoinedOpen,
			WPM_JoinedClosed
		}

		/// <summary>
		/// Which fields matter depends on Type: VOLLIM_MinMax uses the six min and max values, and
		/// VOLLIM_Radius uses Radius, the centre, Zmin and Zmax. Each constructor assigns every
		/// field and zeroes the ones its type does not use.
		/// </summary>
		public struct VolumeLimits
		{
			public VolumeLimit Type;

			public float Radius;

			public float CentreX;

			public float CentreY;

			public float CentreZ;

			public float Xmin;

			public float Ymin;

			public float Zmin;

			public float Xmax;

			public float Ymax;

			public float Zmax;

			/// <summary>
			/// Narrows each double to float, so coordinates keep about seven significant digits.
			/// </summary>
			public VolumeLimits(Coordinate3D min, Coordinate3D max)
			{
				Type = VolumeLimit.VOLLIM_MinMax;
				Radius = 0f;
				CentreZ = 0f;
				CentreY = 0f;
				CentreX = 0f;
				Xmin = (float)min.X;
				Ymin = (float)min.Y;
				Zmin = (float)min.Z;
				Xmax = (float)max.X;
				Ymax = (float)max.Y;
				Zmax = (float)max.Z;
			}

			/// <summary>
			/// Stores Zmin and Zmax together with the radius and centre; the X and Y min and max
			/// fields are zeroed.
			/// </summary>
			public VolumeLimits(float rad, Coordinate3D centre, float minZ, float maxZ)
			{
				Type = VolumeLimit.VOLLIM_Radius;
				Radius = rad;
				CentreX = (float)centre.X;
				CentreY = (float)centre.Y;
				CentreZ = (float)centre.Z;
				Zmin = minZ;
				Zmax = maxZ;
				Ymax = 0f;
				Xmax = 0f;
				Ymin = 0f;
				Xmin = 0f;
			}

			public VolumeLimits(float rad, float centreX, float centreY, float centreZ, float minZ, float maxZ)
			{
				Type = VolumeLimit.VOLLIM_Radius;
				Radius = rad;
				CentreX = centreX;
				CentreY = centreY;
				CentreZ = centreZ;
				Zmin = minZ;
				Zmax = maxZ;
				Ymax = 0f;
				Xmax = 0f;
				Ymin = 0f;
				Xmin = 0f;
			}

			/// <summary>
			/// Sets only the type and zeroes all numeric fields; with VOLLIM_None nothing else is
			/// needed.
			/// </summary>
			public VolumeLimits(VolumeLimit limitType)
			{
				Type = limitType;
				Radius = 0f;
				CentreZ = 0f;
				CentreY = 0f;
				CentreX = 0f;
				Zmax = 0f;
				Ymax = 0f;
				Xmax = 0f;
				Zmin = 0f;
				Ymin = 0f;
				Xmin = 0f;
			}
		}

		/// <summary>
		/// XmlSerializer writes each public field under the short name in its attribute (v, X, Y,
		/// Z, q0 to q3, h, d, t). ViewImage is skipped, so the image reaches XML only through
		/// zSer_ImageData, which is written as an img element in base64.
		/// </summary>
		public class CameraView
		{
			[System.Xml.Serialization.XmlAttribute("v")]
			public bool Valid;

			[System.Xml.Serialization.XmlAttribute("X")]
			public float Position_X;

			[System.Xml.Serialization.XmlAttribute("Y")]
			public float Position_Y;

			[System.Xml.Serialization.XmlAttribute("Z")]
			public float Position_Z;

			[System.Xml.Serialization.XmlAttribute("q0")]
			public float Orientation_q0;

			[System.Xml.Serialization.XmlAttribute("q1")]
			public float Orientation_q1;

			[System.Xml.Serialization.XmlAttribute("q2")]
			public float Orientation_q2;

			[System.Xml.Serialization.XmlAttribute("q3")]
			public float Orientation_q3;

			[System.Xml.Serialization.XmlAttribute("h")]
			public float Height;

			[System.Xml.Serialization.XmlAttribute("d")]
			public DisplayMode DisplayMode;

			[System.Xml.Serialization.XmlAttribute("t")]
			public float Transparency;

			[System.Xml.Serialization.XmlIgnore]
			public Image ViewImage;

			[System.Xml.Serialization.XmlElement("img")]
			public byte[] zSer_ImageData;
		}

		public struct AxisCrossOptions
		{
			public bool ShowAxisCross;

			public AxisCrossPosition Origin;

			public float AxisCrossSize;

			public int MinSizePixels;

			public int MarginPixels;

			public bool ShowRotationCube;

			public float RotationCubeSize;
		}

		public struct BoundingBox
		{
			public double Xmin;

			public double Ymin;

			public double Zmin;

			public double Xmax;

			public double Ymax;

			public double Zmax;
		}

		public struct DataPoint
		{
			public Coordinate3D Coordinate;

			public Vector3D Vector;
		}

		public struct DisplayColours
		{
			public Color Model;

			public Color ModelWires;

			public Color Background;

			public Color CADOutput;

			public Color BackgroundModel;

			public Color MarkupText;

			public Color MarkupTextBackground;

			public Color Selection;

			public Color PreSelection;

			public Color Probe;

			public Color ProbeTriggered;

			public Color Stylus;

			public Color ApproachLine;
		}

		public struct DisplayOptions
		{
			public AxisCrossOptions AxisCrossOptions;

			public bool ShowProbeApproach;

			public float MeshDeviation;

			public float PointSize;

			public float ProbeTransparency;
		}

		public struct MMaterialColours
		{
			public Color AmbientColour;

			public Color DiffuseColour;

			public Color SpecularColour;

			public Color EmissiveColour;

			public float Shininess;

			public Color WireColour;
		}

		public struct PartLocationOptions
		{
			public bool AllowFreeMovement;

			public bool AutoLocatePart;

			public float CornerVerticalWidth;

			public float CornerVerticalHeight;

			public float CornerHorizontalHeight;

			public float CornerHorizontalWidth;

			public float CornerThickness;

			public Coordinate3D CornerOrigin;

			public VolumeLimits VolumeLimits;
		}

		public struct ProbeMarkerDebugOptions
		{
			public bool Unused;
		}

		public struct DMEInterfaceDebugOptions
		{
			public Coordinate3D TranslationOffset;

			public Coordinate3D RotationOffset;

			public Coordinate3D PointError;

			public bool RandomisePointError;
		}

		public struct PointsFitDebugOptions
		{
			public double PointSize;

			public bool ShowPointsBefore;

			public bool ShowPointsAfter;

			public bool DrawLineBetweenPointsBeforeAndAfter;

			public bool ShowBoundingBoxes;

			public PointDisplayOptions PointDisplay;
		}

		/// <summary>
		/// Groups the per-feature debug settings; CADInterface exposes one of these as a public
		/// field.
		/// </summary>
		public struct DebugOptions
		{
			public PointsFitDebugOptions PointsFit;

			public DMEInterfaceDebugOptions DMEinterface;

			public ProbeMarkerDebugOptions ProbeMarker;
		}

		public struct ViewerOptions
		{
			public double ViewChangeDelayTime;

			public double ViewChangeInProgressTime;
		}
	}
}
