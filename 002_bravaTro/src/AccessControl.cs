/*
 * Account record with a nested role array; ResultParser builds each team_member_roles element as a
 * TeamMemberRoles by recursion, because that type implements IResponse.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class TeamMemberRoles : IResponse
    {
	    public int role { get; set; }
	    public int publisher { get; set; }
	    public string publisher_name { get; set; }
    }

    public class AccessControl : IResponse
    {
	    public int id { get; set; }
	    public string token { get; set; }
	    public string name { get; set; }
	    public string email { get; set; }
	    public string last_login { get; set; }
	    public TeamMemberRoles[] team_member_roles { get; set; }
    }
}
