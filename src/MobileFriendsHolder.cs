/*
 * A component with empty Start and Update.
 */
using UnityEngine;

public class MobileFriendsHolder : MonoBehaviour 
{
	private void Start()
	{
	}


	private void Update()
	{
	}
}
