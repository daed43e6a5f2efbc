/*
 * Holds one effect entry (type, value, flag, string id, creation time) and passes its type and
 * value to the receiver's scenarios object, either to check whether it can be shown or to show it
 * and keep the returned sfx_react.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class BafInfo
{
	public string id = null;
	public string type = null;
	public string value = null;
	public float create_time = 0;
	public sfx_react sfx_react = null;
	public bool flag = false;
	public BafInfo(object _id, string _type, string _value, bool _flag)
	{
		type = _type;
		value = _value;
		flag = _flag;
		create_time = Time.time;
		id = _id.ToString();
	}
	public void Show(object receiver, object bafs, bool deviate)
	{
		this.sfx_react = ((dynamic)receiver).scenarios.ShowBaf(type, value, bafs, deviate);
	}
	public object CanShow(object receiver, object bafs, bool deviate)
	{
		return ((dynamic)receiver).scenarios.CanShowBaf(type, value, bafs, deviate);
	}
}
