/*
 * Requests user/update_token_id and expects the base response. It adds no form data of its own.
 */
using UnityEngine;

/////////////////////////////////////////////////////
//
// トークン情報更新
//
/////////////////////////////////////////////////////
public class ApiUpdateTokenId : ApiRequestBase<TBaseResponse>
{
	public ApiUpdateTokenId () : base () {}

	protected override string GetURL () {
		return "user/update_token_id";
	}
}
