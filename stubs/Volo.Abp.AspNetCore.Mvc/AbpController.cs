// Stand-in for ABP Framework's AbpController (package Volo.Abp.AspNetCore.Mvc, not served here):
// the controllers only call Ok, BadRequest and File, which ASP.NET Core MVC's Controller has.
using Microsoft.AspNetCore.Mvc;

namespace Volo.Abp.AspNetCore.Mvc
{
    public abstract class AbpController : Controller
    {
    }
}
