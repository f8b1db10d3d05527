using System;

namespace Belnedex.DrawingObjects
{
	/// <summary>Shape kinds. The English names are aliases of the Japanese ones.</summary>
	public enum SdoShapeTypes
	{
		点 = 0,
		線分 = 1,
		ポリライン = 2,
		直角ポリライン = 3,
		領域 = 4,
		スプライン = 5,
		円弧 = 6,
		円 = 7,
		楕円 = 8,
		長方形 = 9,
		テキスト = 10,
		イメージ = 11,
		グループ = 12,
		図面間表示位置同期点 = 13,

		sdoLine = 線分,
		sdoPolyline = ポリライン,
		sdoRect = 長方形,
		Rectangle = 長方形,
		CircleSegment = 円弧,
	}

	/// <summary>
	/// Where a shape's pin (its reference point) sits on its outline. The alias names
	/// (BottomLeft, 左下, Center, 中央 ...) stand for the same positions.
	/// </summary>
	public enum SdoShapePinTypes
	{
		LeftBottom = 0,
		CenterBottom = 1,
		RightBottom = 2,
		LeftMiddle = 3,
		CenterMiddle = 4,
		RightMiddle = 5,
		LeftTop = 6,
		CenterTop = 7,
		RightTop = 8,

		BottomLeft = LeftBottom,
		BottomMiddle = CenterBottom,
		Left = LeftMiddle,
		Center = CenterMiddle,
		TopMiddle = CenterTop,
		左下 = LeftBottom,
		右下 = RightBottom,
		中央 = CenterMiddle,
	}

	public enum SdoTextHAlignTypes
	{
		HALeft = 0,
		HACenter = 1,
		HARight = 2,

		Left = HALeft,
		Center = HACenter,
		Right = HARight,
		中央 = HACenter,
	}

	public enum SdoTextVAlignTypes
	{
		VATop = 0,
		VACenter = 1,
		VABottom = 2,

		Center = VACenter,
		Middle = VACenter,
		中央 = VACenter,
	}

	/// <summary>Snap points a shape does not offer to others.</summary>
	[Flags]
	public enum SdoShapeNonSnapFlags
	{
		なし = 0,
		端点 = 1,
		中点 = 2,
		中心点 = 4,
		交点 = 8,
		接続点 = 16,
	}

	public enum SdoShapeEditHandleTypes
	{
		頂点 = 0,
		中心点 = 1,
		端点 = 2,
	}

	/// <summary>
	/// What a searched point snapped to. A lower value is the stronger snap; なし means none.
	/// </summary>
	public enum SdoSnapTypes
	{
		なし = 0,
		接続点 = 1,
		水平垂直先の接続点 = 2,
		端点 = 3,
		中点 = 4,
		中心点 = 5,
		交点 = 6,
		グリッド = 7,
		MaxValue = 8,
	}

	public enum SdoFunctionPointTypes
	{
		ConnectPoint = 0,
		StartingPoint = 1,
	}

	public enum SdoVertexCornerTypes
	{
		None = 0,
		Round = 1,
	}

	public enum SdoPaperOrientations
	{
		Portrait = 0,
		Landscape = 1,
	}

	/// <summary>Paper sizes. None (未設定) means the page uses PaperOriginalSize.</summary>
	public enum SdoPaperKeys
	{
		None = 0,
		未設定 = None,
		A1 = 1,
		A2 = 2,
		A3 = 3,
		A4 = 4,
		ISO_A1 = 5,
		ISO_A2 = 6,
		ISO_A3 = 7,
		SmallSize = 8,
	}
}
