/*
 * Declares option enumerations for the Polybrush namespace; two of them are bit flags whose values
 * can be combined.
 */
namespace Polybrush
{
	public enum Culling
	{
		Back = 1,
		Front = 2,
		FrontBack = 4
	}

	[System.Flags]
	public enum z_BrushMirror
	{
		/// <summary>
		/// X, Y and Z are separate bits, so mirroring on X and Z together is X | Z, value 5, while
		/// None (0) means no axis.
		/// </summary>
		None = 0,
		X = 1,
		Y = 2,
		Z = 4
	}

	public enum z_ComponentIndexType
	{
		Vector = 0,
		Color = 1,
		Index = 2
	}

	public enum z_Direction
	{
		BrushNormal = 0,
		VertexNormal = 1,
		Up = 2,
		Right = 3,
		Forward = 4
	}

	public enum z_MirrorCoordinateSpace
	{
		World = 0,
		Camera = 1
	}

	public enum z_PaintMode
	{
		Brush = 0,
		Fill = 1,
		Flood = 2
	}

	public enum z_PlacementDirection
	{
		SurfaceNormal = 0,
		Up = 1,
		Down = 2,
		Left = 3,
		Right = 4,
		Forward = 5,
		Backward = 6
	}

	[System.Flags]
	public enum z_SelectionRenderState
	{
		None = 0,
		Wireframe = 1,
		Outline = 2
	}
}
