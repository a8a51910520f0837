/*
 * Exposes GET endpoints that pass query-string values to UserService for login, password recovery
 * and password reset, and turn each service result or exception into an HTTP response. Each action
 * awaits a single service call.
 */
using Microsoft.AspNetCore.Mvc;
using DrariVan.Models;
using DrariVan.Services;
using System;
using System.Threading.Tasks;

namespace DrariVan.Controllers
{
    /// <summary>
    /// The [controller] token resolves to User, so the actions answer at api/User/UserLogin,
    /// api/User/ForgetPassword and api/User/ResetPassword.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class UserController : ControllerBase
    {
        private readonly Microsoft.AspNetCore.Hosting.IHostingEnvironment _env;
        private readonly UserService userServices_;
        public UserController(UserService userServices, Microsoft.AspNetCore.Hosting.IHostingEnvironment env)
        {
            userServices_ = userServices;
            _env = env;
        }

        [HttpGet("UserLogin")]
        public async Task<ActionResult<UserModel>> UserLogin(string Username, string Password)
        {
            UserModel Result = new UserModel();
            try
            {
                Result = await userServices_.UserLogin(Username, Password);
            }
            catch (Exception)
            {
                // Any exception from the service, not only a failed login, becomes a 404 with no
                // body.
                return NotFound();
            }
            return Result;
        }

        [HttpGet("ForgetPassword")]
        public async Task<IActionResult> ForgetPassword(string username, string email)
        {
            try
            {
                // A false result and a thrown exception both map to 404, so a caller cannot tell
                // them apart.
                if (await userServices_.ForgetPassword(username, email))
                {
                    return Ok();
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception)
            {
                return NotFound();
            }
        }

        [HttpGet("ResetPassword")]
        public async Task<ActionResult> ResetPassword(string Username, string Password, string customer_id)
        {

            try
            {
                if (await userServices_.ResetPassword(Username, Password, customer_id))
                    return Ok();
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                // Unlike the other actions, exceptions here are rethrown rather than mapped to
                // 404.
                throw ex;
            }
        }
    }
}
