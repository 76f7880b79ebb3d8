/*
 * On start, fetches the shared text set, which also creates the language switcher.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LocalizedText
{
	public class Sample : MonoBehaviour
	{
		[SerializeField]
		private Text _text = null;

		private void Start()
		{
			LocalText.TextSet _textSet = SingletonTextSet.Instance;
		}
	}
}
