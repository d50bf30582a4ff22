/*
 * Colors a hub tab as selected or unselected; each of its three parts is skipped when unassigned,
 * and the label uses the icon colors.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Hub
{
	public class HUBButton : MonoBehaviour
	{
		[SerializeField] Color ButtonSelect;
		[SerializeField] Color ButtonUnSelect;
		[SerializeField] Color IconSelect;
		[SerializeField] Color IconUnSelect;

		[SerializeField] Image icon;
		[SerializeField] Image button;
		[SerializeField] Text text;
	   
		public void SetValue(bool selected) {
			if (button != null)
				button.color = selected ? ButtonSelect : ButtonUnSelect;

			if (icon != null)
				icon.color = selected ? IconSelect : IconUnSelect;

			if (text != null)
				text.color = selected ? IconSelect : IconUnSelect;
		}
	}
}
