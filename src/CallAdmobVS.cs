/*
 * Draws a button at GameManager.instance.rec2 on every GUI pass, labelled by a shown/hidden flag
 * that starts true; each click flips the flag and passes the new value to AdmobStateChanged
 * subscribers.
 */
using UnityEngine;
using System;

public class CallAdmobVS : MonoBehaviour
{
	public Camera GameCamera;
	private bool m_IsShowing = true;
	public event Action<bool> AdmobStateChanged;
	public bool IsAdmobShowing
	{
		get
		{
			return m_IsShowing;
		}
	}

	void Start()
	{

	}

	void FixedUpdate()
	{
	}

	void OnGUI()
	{
		hienNut();
	}

	void hienNut(){
		string labelText = m_IsShowing ? "Unity : Press to Hide" : "Unity : Press to Show";
		GUIStyle btnStyle = new GUIStyle("button");
		btnStyle.fontSize = 10;
		if (GUI.Button (GameManager.instance.rec2, labelText, btnStyle)) {
			m_IsShowing = !m_IsShowing;
			if (AdmobStateChanged != null)
			{
				AdmobStateChanged(m_IsShowing);
			}
		}
	}
}
