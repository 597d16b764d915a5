/*
 * Shows a paged pay table over the game and hides the main interface while the table is enabled;
 * the back button restores both interface panels. One page of Pages is active at a time, tracked
 * by _index, and the arrow buttons are disabled at either end, so the page handlers never step
 * past the array.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayTable : MonoBehaviour
{
	public GameObject Interface;
	public GameObject PayTablePanel;

	public Button PrevPage;
	public Button BackToGameBtn;
	public Button NextPage;

	public GameObject[] Pages;

	int _index = 0;
	void Start ()
	{
		BackToGameBtn.onClick.AddListener(() =>
		{
			Interface.SetActive(true);
			SlotInterface.Instance.InterfacePanel.SetActive(true);
			PayTablePanel.SetActive(false);
		});
		if (PrevPage)
		{
			PrevPage.onClick.AddListener(PrevPageClick);
		}
		if (NextPage)
		{
			NextPage.onClick.AddListener(NextPageClick);
		}
		if (Pages.Length > 0)
		{
			ChangePage(0);
		}
	}

	void OnEnable()
	{
		Interface.SetActive(false);
	}

	/// <summary>
	/// Moves _index forward first, then passes the old index so ChangePage hides it; for example,
	/// going from page 1 to page 2 of 3 hides page 1, shows page 2 and disables Next.
	/// </summary>
	void NextPageClick()
	{
		_index++;
		ChangePage(_index - 1);
	}

	void PrevPageClick()
	{
		_index--;
		ChangePage(_index + 1);
	}

	void ChangePage(int last)
	{
		Pages[last].SetActive(false);
		Pages[_index].SetActive(true);
		if (NextPage && _index == Pages.Length - 1)
		{
			NextPage.interactable = false;
		}
		else if (NextPage)
		{
			NextPage.interactable = true;
		}
		if (PrevPage && _index == 0)
		{
			PrevPage.interactable = false;
		}
		else if (PrevPage)
		{
			PrevPage.interactable = true;
		}
	}
}
