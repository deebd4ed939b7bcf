/*
 * Extends the UI ScrollRect with two groups of public methods and two constructors, and declares
 * no fields of its own, so all state lives in the inherited ScrollRect properties. Every
 * ApplySnapshot method, whatever its suffix, runs the same body: it copies scroll settings from a
 * ScrollRectSnapshot onto this component, overwriting seven settings outright and replacing the
 * viewport and the two scrollbars only when the snapshot supplies a non-null reference. Every
 * IgnorePointerEvent method takes PointerEventData and has an empty body, so calling one changes
 * nothing. None of the methods depends on another having been called first.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace Assets.View.Views
{
	/// <summary>
	/// No member here carries the override keyword, so the inherited ScrollRect behaviour runs
	/// unchanged; the added methods take effect only when other code calls them by name.
	/// </summary>
	public class NoDragScrollRect : ScrollRect
	{
		/// <summary>
		/// The body is empty, so a call returns at once, reads nothing from eventData, and leaves
		/// both this component and the event object as they were, including whether the event is
		/// marked used.
		/// </summary>
		public void IgnorePointerEvent01(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same empty body as the other IgnorePointerEvent methods; passing null for eventData is
		/// harmless here because the argument is never dereferenced.
		/// </summary>
		public void IgnorePointerEvent02(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Writes the snapshot's settings through the inherited ScrollRect property setters in the
		/// order shown. Applying the same snapshot twice leaves the same result as applying it
		/// once.
		/// </summary>
		public void ApplySnapshot01(ScrollRectSnapshot snapshot)
		{
			// Content is assigned even when the snapshot's Content is null, unlike the viewport
			// and scrollbars below, so a snapshot without content leaves this rect with no content
			// RectTransform to move.
			content = snapshot.Content;
			// Both axis flags are copied as given; a snapshot with Horizontal and Vertical both
			// false leaves the rect unable to scroll along either axis.
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			// MovementType sets how the content behaves at its edges: Unrestricted, Elastic or
			// Clamped.
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			// The rate is copied even when the snapshot's Inertia is false, so the stored value is
			// already in place if inertia is switched on later.
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			// A null Viewport keeps the current viewport instead of clearing it. For example, a
			// snapshot with Viewport null and Inertia false turns inertia off while the existing
			// viewport stays assigned.
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			// Same rule as the viewport: a null HorizontalScrollbar keeps the scrollbar already
			// linked, so a snapshot cannot unlink it.
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			// A null VerticalScrollbar likewise leaves the current one in place. Of the ten values
			// read, only these last three are guarded.
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// Empty body; the rect's state and the event are untouched whichever pointer event this is
		/// called for.
		/// </summary>
		public void IgnorePointerEvent03(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent04(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same body as ApplySnapshot01, so the unconditional copies, including a null Content, and
		/// the null-guarded viewport and scrollbars behave identically here.
		/// </summary>
		public void ApplySnapshot02(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// Empty body; calling it any number of times, in any order with the other
		/// IgnorePointerEvent methods, has no effect.
		/// </summary>
		public void IgnorePointerEvent05(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent06(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent07(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent08(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent09(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent10(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent11(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same copy as ApplySnapshot01: seven settings are overwritten as given, and the viewport
		/// and scrollbars are replaced only by non-null values.
		/// </summary>
		public void ApplySnapshot03(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// No statements; eventData is neither read nor changed.
		/// </summary>
		public void IgnorePointerEvent12(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent13(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent14(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent15(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent16(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent17(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent18(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent19(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent20(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent21(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Identical body to the other ApplySnapshot methods; a change to the copy rules has to be
		/// repeated in each of them to keep them matching.
		/// </summary>
		public void ApplySnapshot04(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent22(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent23(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Copies the same ten snapshot values in the same order as ApplySnapshot01.
		/// </summary>
		public void ApplySnapshot05(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// Same body again. A snapshot whose scrollbars are both null changes only the seven
		/// unguarded settings and the viewport.
		/// </summary>
		public void ApplySnapshot06(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// Empty body, so a call does nothing.
		/// </summary>
		public void IgnorePointerEvent24(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent25(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent26(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent27(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent28(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same unconditional copies and null-guarded viewport and scrollbars as ApplySnapshot01.
		/// </summary>
		public void ApplySnapshot07(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// Does nothing with the event it is given.
		/// </summary>
		public void IgnorePointerEvent29(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same copy as the other ApplySnapshot methods; scrollSensitivity is taken as given, with
		/// no check on its sign or size.
		/// </summary>
		public void ApplySnapshot08(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// Identical to ApplySnapshot01, including assigning Content without a null check.
		/// </summary>
		public void ApplySnapshot09(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// Empty like the rest of the group; its suffix breaks the numbering order but not its
		/// behaviour.
		/// </summary>
		public void IgnorePointerEvent63(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent30(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same body as the other ApplySnapshot methods; DecelerationRate is copied unchanged, with
		/// no clamping.
		/// </summary>
		public void ApplySnapshot10(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent31(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent32(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same copy; a non-null HorizontalScrollbar in the snapshot replaces whatever scrollbar
		/// this rect held before.
		/// </summary>
		public void ApplySnapshot11(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent33(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent34(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent35(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent36(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same body; the axis flags, movement type and inertia always follow the snapshot,
		/// whatever they were before.
		/// </summary>
		public void ApplySnapshot12(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent37(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent38(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent39(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Identical copy; a null VerticalScrollbar in the snapshot keeps the current vertical
		/// scrollbar.
		/// </summary>
		public void ApplySnapshot13(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent40(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same body as ApplySnapshot01; after it runs, this rect's content always equals the
		/// snapshot's Content.
		/// </summary>
		public void ApplySnapshot14(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent41(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same copy steps and the same three null guards.
		/// </summary>
		public void ApplySnapshot15(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent42(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent43(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Identical body; the viewport changes only when the snapshot carries a non-null Viewport.
		/// </summary>
		public void ApplySnapshot16(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// Same as the other ApplySnapshot methods, so it can be called in place of any of them
		/// with the same result.
		/// </summary>
		public void ApplySnapshot17(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent44(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same body; inertia and decelerationRate are copied together, so neither keeps its old
		/// value.
		/// </summary>
		public void ApplySnapshot18(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent45(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent46(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent47(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent48(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent49(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Identical copy of the snapshot's ten values, with the last three guarded against null.
		/// </summary>
		public void ApplySnapshot19(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent50(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same body as ApplySnapshot01.
		/// </summary>
		public void ApplySnapshot20(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		public void IgnorePointerEvent51(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent52(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Same body; the seven unguarded settings always end up equal to the snapshot's values.
		/// </summary>
		public void ApplySnapshot21(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// The unsuffixed variant runs the same body as the numbered ones, so callers get the same
		/// result whichever name they use.
		/// </summary>
		public void ApplySnapshot(ScrollRectSnapshot snapshot)
		{
			content = snapshot.Content;
			horizontal = snapshot.Horizontal;
			vertical = snapshot.Vertical;
			movementType = snapshot.MovementType;
			inertia = snapshot.Inertia;
			decelerationRate = snapshot.DecelerationRate;
			scrollSensitivity = snapshot.ScrollSensitivity;
			if (snapshot.Viewport != null)
				viewport = snapshot.Viewport;
			if (snapshot.HorizontalScrollbar != null)
				horizontalScrollbar = snapshot.HorizontalScrollbar;
			if (snapshot.VerticalScrollbar != null)
				verticalScrollbar = snapshot.VerticalScrollbar;
		}

		/// <summary>
		/// Empty body; no state changes.
		/// </summary>
		public void IgnorePointerEvent53(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent54(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent55(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent56(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent57(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent58(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent59(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent60(PointerEventData eventData)
		{
		}

		public void IgnorePointerEvent61(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Last of the empty IgnorePointerEvent methods; like the others, it reads nothing from the
		/// event.
		/// </summary>
		public void IgnorePointerEvent62(PointerEventData eventData)
		{
		}

		/// <summary>
		/// The body is empty, so source is never read and no settings are taken from it; apply a
		/// ScrollRectSnapshot to copy settings onto the component.
		/// </summary>
		public NoDragScrollRect(ScrollRect source)
		{
		}

		/// <summary>
		/// Only the base ScrollRect constructor runs, so every setting starts at ScrollRect's own
		/// defaults.
		/// </summary>
		public NoDragScrollRect()
		{
		}
	}
}
