/*
 * Holds a managed record of one shape's geometry as reported by the native CAD engine: its kind,
 * face, scalar measures and several vectors. The constructor reads each field from a native
 * ShapeDetails struct and turns the vectors into arrays through NativeVector.ToArray.
 */
namespace Velvovex
{
  public class CADShapeDetails
  {
    public ShapeType Type;
    
    public int FaceId;
    
    public double Radius;
    
    public double Length;
    
    public double[] Normal;
    
    public double[] Origin;
    
    public double[] Direction;
    
    public double[] Apex;
    
    public double Angle;
    
    public double MaxCurv;
    
    public double[] CurvDir;
    
    public double[] PickedPoint;
    
    /// <summary>
    /// Copies every field of the engine's details, so nothing refers to native memory afterwards.
    /// </summary>
    public unsafe CADShapeDetails(VelvovexCAD.ShapeDetails* details)
    {
      // The pointer is dereferenced without a null check, so it must be valid. An engine code with
      // no named member still casts, and then shows only as its number.
      Type = (ShapeType)details->Type;
      FaceId = details->FaceId;
      Radius = details->Radius;
      Length = details->Length;
      Normal = NativeVector.ToArray(details->Normal);
      Origin = NativeVector.ToArray(details->Origin);
      Direction = NativeVector.ToArray(details->Direction);
      Apex = NativeVector.ToArray(details->Apex);
      Angle = details->Angle;
      MaxCurv = details->MaxCurv;
      CurvDir = NativeVector.ToArray(details->CurvDir);
      PickedPoint = NativeVector.ToArray(details->PickedPoint);
    }
    
    /// <summary>
    /// The constructor casts engine codes to these members by numeric value, so changing a number
    /// changes which kind a code maps to.
    /// </summary>
    public enum ShapeType : int
    {
      Shape_Unknown = -1,
      Shape_Undefined = 0,
      Shape_Plane = 1,
      Shape_Line = 2,
      Shape_Circle = 3,
      Shape_Cylinder = 4,
      Shape_Sphere = 5,
      Shape_Cone = 6,
      Shape_Curve = 7,
      Shape_Surface = 8,
      Shape_SurfaceOfExtrusion = 9,
      Shape_SurfaceOfRevolution = 10,
      Shape_BsplineSurface = 11,
      Shape_BezierSurface = 12,
      Shape_Torus = 13,
      Shape_Compound = 14,
      Shape_Solid = 15,
      Shape_CompSolid = 16,
      Shape_Shell = 17,
      Shape_OffsetSurface = 18,
    }
  }
}
