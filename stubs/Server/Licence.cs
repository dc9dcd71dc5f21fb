// Stand-in for the maker's licence servers, which this project never passes: the site-licence console
// (/sitelicenseconsole/api/canuseapp and /sitelicenseconsole/api/seats/register) and the unlock-data (confetti)
// download at the path of the text constant CONFETTI_URL (/script/confetti.asp here). Each ALWAYS refuses: 403, with a
// plain-text reason from the site-licence console and an empty body from the confetti download. No request here ever
// gets a licence, a seat or unlock data.
using System.Net;

namespace GroundSchool.StandIn
{
    public partial class StandInServer
    {
        private void AddLicenceRoutes()
        {
            routes["/sitelicenseconsole/api/canuseapp"] = context => Send(context, 403, "This device holds no site licence.");
            routes["/sitelicenseconsole/api/seats/register"] = context => Send(context, 403, "No seat can be registered without a site licence.");
            routes["/script/confetti.asp"] = context => Send(context, 403, new byte[0]);
        }
    }
}
