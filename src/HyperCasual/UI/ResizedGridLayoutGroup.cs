/*
 * Grid layout that recomputes its cell size from its own RectTransform before every layout pass,
 * so a fixed column or row count fills the available width or height. The cell's other side keeps
 * the aspect ratio of the cell size currently set. With the Flexible constraint the cell size is
 * left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.UI
{
	public class ResizedGridLayoutGroup : GridLayoutGroup
	{
		private RectTransform _transform;

		private RectTransform transform
		{
			get
			{
				if (_transform == null)
					_transform = base.transform as RectTransform;
				return _transform;
			}
		}

		/// <summary>
		/// Each of the four layout overrides resizes first, so the base pass uses the fresh cell
		/// size.
		/// </summary>
		public override void CalculateLayoutInputHorizontal()
		{
			Resize();

			base.CalculateLayoutInputHorizontal();
		}

		public override void CalculateLayoutInputVertical()
		{
			Resize();

			base.CalculateLayoutInputVertical();
		}

		public override void SetLayoutHorizontal()
		{
			Resize();

			base.SetLayoutHorizontal();
		}

		public override void SetLayoutVertical()
		{
			Resize();

			base.SetLayoutVertical();
		}

		public void Resize()
		{
			var size = constraint;

			switch (size)
			{
				case Constraint.FixedColumnCount:
				{
					// Example: width 500, padding 10 + 10, 3 columns, spacing 20 gives (480 − 40)
					// / 3 ≈ 146.7. A 100×50 cell then becomes about 146.7×73.3.
					var width = transform.GetWidth() - (padding.left + padding.right);
					if (constraintCount > 0)
						width = (width - ((constraintCount - 1) * spacing.x)) / constraintCount;

					var height = 0f;
					// A zero width leaves the height at 0 instead of dividing by zero.
					if (cellSize.x != 0)
						height = cellSize.y / cellSize.x * width;
					
					cellSize = new Vector2(width, height);
					break;
				}				
				case Constraint.FixedRowCount:
				{
					var height = transform.GetHeight() - (padding.top + padding.bottom);
					if (constraintCount > 0)
						height = (height - ((constraintCount - 1) * spacing.y)) / constraintCount;

					var width = 0f;
					// Same guard for the row case: a zero height gives a width of 0.
					if (cellSize.y != 0)
						width = cellSize.x / cellSize.y * height;

					cellSize = new Vector2(width, height);
					break;
				}				
			}
		}
	}
}
