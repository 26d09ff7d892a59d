/*
 * Twelve skins, each held as one shared ColorGroup: a brighter colour and a darker one, lower in
 * every channel. Each group is created once when the class is first used. Its materials are made
 * only when one is first read, so Materials must be awake by then.
 */
using UnityEngine;

/// <summary>
/// The skins' colours, brighter and darker; Util.GetColorForBlockSkinId maps skin ids to them.
/// </summary>
public class Colors {
	/// <summary>
	/// Static and readonly, so every block with this skin uses the same ColorGroup and the same
	/// materials.
	/// </summary>
	public static readonly ColorGroup red = new ColorGroup(new Color(0.92f, 0.25f, 0.2f), new Color(0.7f, 0.15f, 0.12f));
	public static readonly ColorGroup red2 = new ColorGroup(new Color(0.8f, 0.1f, 0.25f), new Color(0.58f, 0.05f, 0.17f));
	public static readonly ColorGroup pink = new ColorGroup(new Color(1f, 0.5f, 0.75f), new Color(0.8f, 0.35f, 0.57f));
	public static readonly ColorGroup pink2 = new ColorGroup(new Color(0.95f, 0.35f, 0.9f), new Color(0.72f, 0.22f, 0.68f));
	public static readonly ColorGroup purple = new ColorGroup(new Color(0.6f, 0.35f, 0.9f), new Color(0.42f, 0.22f, 0.68f));
	public static readonly ColorGroup blue = new ColorGroup(new Color(0.25f, 0.55f, 0.95f), new Color(0.15f, 0.38f, 0.72f));
	public static readonly ColorGroup blue2 = new ColorGroup(new Color(0.2f, 0.8f, 0.9f), new Color(0.12f, 0.6f, 0.68f));
	public static readonly ColorGroup green = new ColorGroup(new Color(0.35f, 0.8f, 0.3f), new Color(0.22f, 0.6f, 0.2f));
	public static readonly ColorGroup green2 = new ColorGroup(new Color(0.55f, 0.85f, 0.35f), new Color(0.38f, 0.65f, 0.22f));
	public static readonly ColorGroup leaf = new ColorGroup(new Color(0.6f, 0.75f, 0.2f), new Color(0.43f, 0.55f, 0.12f));
	public static readonly ColorGroup yellow = new ColorGroup(new Color(0.98f, 0.85f, 0.25f), new Color(0.78f, 0.65f, 0.15f));
	public static readonly ColorGroup orange = new ColorGroup(new Color(0.98f, 0.6f, 0.2f), new Color(0.78f, 0.43f, 0.12f));
}
