/*
 * Registers a user at user/regist, sending a URL-escaped name and, in one overload, a city id and
 * a birthday string.
 */
using UnityEngine;
using LitJson;

public class ApiRegist : ApiRequestBase<TBaseResponse>
{
	protected override string GetURL ()
	{
		return "user/regist";
	}

	public void SetRegistData (string name,int city_id,string birthday)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("name", WWW.EscapeURL(name));
		Debug.Log ("name : "+ WWW.EscapeURL(name));
		form.AddField ("city_id", city_id.ToString());
		form.AddField ("birthday", birthday);
		SetPostData (form);
	}
	/// <summary>
	/// This name-only variant sends no city or birthday fields.
	/// </summary>
	public void SetRegistData (string name){
		WWWForm form = new WWWForm ();
		form.AddField ("name", WWW.EscapeURL(name));
		Debug.Log ("name : "+ WWW.EscapeURL(name));

		SetPostData (form);
	}
}
