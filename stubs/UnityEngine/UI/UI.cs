// Stand-in for UnityEngine.UI (Unity UI): graphics, selectables, scroll rect, canvas scaler and grid layout hold their
// values and events; nothing renders. Clicks come from the host: onClick.Invoke() or the pointer handler methods.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class Text : Graphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            fadeDuration = 0.1f,
        };
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        /// <summary>The target graphic.</summary>
        public Image image { get; set; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A click: onClick runs when the button is active, enabled and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so null works and any button clicks; Unity acts only on a
            // left-button click.
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>A change sends onValueChanged(the new value).</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>A click flips isOn when the toggle is active, enabled and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, eventData is ignored here, while Unity flips the toggle only on a
            // left-button click.
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public bool horizontal { get; set; } = true;
        /// <summary>
        /// Only stored: setting it moves no content, unlike Unity's ScrollRect.
        /// </summary>
        public Vector2 normalizedPosition { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    /// <summary>Runs the four layout calls each frame in LateUpdate (the layout rebuild Unity runs before rendering).</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();

        protected RectTransform rectTransform => base.transform as RectTransform;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected virtual void LateUpdate()
        {
            CalculateLayoutInputHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutHorizontal();
            SetLayoutVertical();
        }
    }

    /// <summary>Lays its active children out in cells from the upper left, row by row (cell centres as localPosition).</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2,
        }

        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; } = Vector2.zero;
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        public override void SetLayoutHorizontal() => Place(true);
        public override void SetLayoutVertical() => Place(false);

        private void Place(bool horizontal)
        {
            var rt = rectTransform;
            if (rt is null) return;
            var cells = new System.Collections.Generic.List<RectTransform>();
            foreach (Transform child in rt)
            {
                // Every active child takes a cell, including one a LayoutElement marks
                // ignoreLayout, which Unity skips.
                if (child is RectTransform r && child.gameObject.activeSelf) cells.Add(r);
            }
            var area = rt.rect;
            int columns = constraint == Constraint.FixedColumnCount ? constraintCount
                : constraint == Constraint.FixedRowCount ? (cells.Count + constraintCount - 1) / Math.Max(1, constraintCount)
                : (int)((area.width - padding.left - padding.right + spacing.x + 0.001f) / (cellSize.x + spacing.x));
            columns = Math.Max(1, columns);
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var pos = cell.localPosition;
                if (horizontal)
                {
                    cell.sizeDelta = new Vector2(cellSize.x, cell.sizeDelta.y);
                    pos.x = area.x + padding.left + (i % columns) * (cellSize.x + spacing.x) + cellSize.x / 2;
                }
                else
                {
                    cell.sizeDelta = new Vector2(cell.sizeDelta.x, cellSize.y);
                    pos.y = area.y + area.height - padding.top - (i / columns) * (cellSize.y + spacing.y) - cellSize.y / 2;
                }
                cell.localPosition = pos;
            }
        }
    }
}
