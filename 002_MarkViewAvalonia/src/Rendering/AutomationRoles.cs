using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Hand-built rendered Markdown looks empty to assistive technologies unless
/// each control is deliberately exposed with a real role.
/// </summary>
internal static class AutomationRoles
{
	/// <summary>
	/// Gives a primitive control a real role and places it in the content view,
	/// so screen readers can reach a paragraph, heading or list item.
	/// </summary>
	internal static void Set(Control control, AutomationControlType role)
	{
		// Without a control type override a plain control exposes no meaningful role to screen
		// readers.
		AutomationProperties.SetControlTypeOverride(control, role);
		// Placing the control in the content view makes it visible to readers that only walk
		// content elements.
		AutomationProperties.SetAccessibilityView(control, AccessibilityView.Content);
	}

	/// <summary>
	/// Moves a decorative container into the raw accessibility view.
	/// </summary>
	internal static void Hide(Control control) =>
		AutomationProperties.SetAccessibilityView(control, AccessibilityView.Raw);
}
