/*
 * Handles login, account creation and the main menu for a dashboard whose users are stored by
 * ASP.NET Core Identity. A login does an Identity password sign-in and also writes an
 * X-Access-Token cookie holding a token from SecurityJwtHelper. ValidateToken later requires that
 * cookie to exist, but decides by authenticating the Identity application cookie. Create is open
 * to anyone only while no user exists; after that it requires ValidateToken to pass.
 */
using CustomerSubscriptionDashBoard.Entities;
using CustomerSubscriptionDashBoard.Helpers;
using CustomerSubscriptionDashBoard.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Transactions;

namespace CustomerSubscriptionDashBoard.Controllers
{
    public class UsersController : Controller
    {
        readonly UserManager<User> UserManager;
        readonly SignInManager<User> SignInManager;
        readonly SecurityJwtHelper SecurityJwt;

        readonly HttpClient httpClient;
        /// <summary>
        /// Used by ValidateToken to reach the current request's cookies and to run authentication
        /// on it.
        /// </summary>
        private readonly IHttpContextAccessor httpContextAccessor;

        public UsersController   (UserManager<User> userManager, SignInManager<User> signInManager,
                                  SecurityJwtHelper securityJwt, HttpClient _httpClient, IHttpContextAccessor HttpContextAccessor)
        {
            httpClient = _httpClient;
            SecurityJwt = securityJwt;
            UserManager = userManager;
            SignInManager = signInManager;
            httpContextAccessor = HttpContextAccessor;
        }

        public ActionResult LogIn()
        {
            return View();
        }

        [HttpPost]
        public async Task<ActionResult> LogIn(UserModel model)
        {
            // Only active users can sign in, and an unknown or inactive user name gives the same
            // blank login view as a wrong password.
            User user = await UserManager.Users.FirstOrDefaultAsync(user => user.UserName == model.UserName && user.Active);
            if (user == null)
                return View();

            // isPersistent true keeps the Identity cookie across browser sessions, and
            // lockoutOnFailure false means wrong passwords never count toward lockout.
            var result = await SignInManager.PasswordSignInAsync(user, model.Password, true, lockoutOnFailure: false);

            if (result.Succeeded)
            {
                var token = SecurityJwt.GetAccessTokenById(user.Id);
                // The token cookie lasts five hours and is sent only on same-site requests, so
                // after it expires ValidateToken fails even while the Identity cookie is still
                // valid.
                Response.Cookies.Append("X-Access-Token", token, new CookieOptions
                {
                    SameSite = SameSiteMode.Strict,
                    Expires = DateTimeOffset.Now.AddHours(5)
                });

                return RedirectToAction("MainPage", "users");
            }
            else
            {
                return View();
            }
        }

        // create new user
        public ActionResult Create()
        {
            // The first user is made before anybody can log in; the others by a logged-in user.
            if (UserManager.Users.Any() && !ValidateToken())
                return RedirectToAction("LogIn", "Users");

            return View();
        }

        // Post create new user
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Create(UserModel model)
        {
            // The GET action's gate is repeated here because this POST can be sent without first
            // loading the form.
            if (await UserManager.Users.AnyAsync() && !ValidateToken())
                return RedirectToAction("LogIn", "Users");

            var userEntity = model.GetEntity();

            try
            {

                // TransactionScopeAsyncFlowOption.Enabled lets the ambient transaction follow the
                // awaits, so database work inside CreateAsync can take part in it, and leaving the
                // scope without Complete rolls that work back.
                using (TransactionScope scope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
                {
                    try
                    {

                        // New users are made active so the LogIn query finds them, and their email
                        // and phone are marked confirmed without any confirmation step.
                        userEntity.Active = true;

                        // confirm
                        userEntity.EmailConfirmed = true;
                        userEntity.PhoneNumberConfirmed = true;

                        // add new user to databse
                        var result = await UserManager.CreateAsync(userEntity, model.Password);

                        // On success the transaction is committed and the form opens again for
                        // another user. A failed result, such as a rejected password, returns the
                        // view without Complete, so nothing is kept.
                        if (result.Succeeded)
                        {
                            scope.Complete();
                            return RedirectToAction("Create");
                        }

                        return View();

                    }
                    catch (Exception ex)
                    {
                        // The exception is wrapped with its inner message and rethrown, and the
                        // outer catch turns it into a redirect back to Create, so the caller gets
                        // no error page.
                        scope.Dispose();
                        throw new Exception("Erroe While adding Identity User: " + ex.Message + "\n" + ex.InnerException?.Message);
                    }
                }
            }
            catch
            {
                return RedirectToAction("Create");
            }
        }

        public ActionResult MainPage()
        {
            // Anyone failing ValidateToken goes to the login page; everyone else gets the MainMenu
            // view.
            if (ValidateToken() == false)
                return RedirectToAction("LogIn", "Users");

            return View("MainMenu");
        }

        /// <summary>
        /// Returns false if the X-Access-Token cookie is missing or the Identity application scheme
        /// does not authenticate; otherwise returns IsSignedIn for the resulting principal. Only
        /// the cookie's presence is checked here, not its value.
        /// </summary>
        private bool ValidateToken()
        {
            var httpContext = httpContextAccessor.HttpContext;
            var cookies = httpContext.Request.Cookies["X-Access-Token"];
            if (cookies == null)
                return false;

            // Blocks on the async call because this method is synchronous and is also called from
            // the non-async GET actions.
            var authResult = httpContext.AuthenticateAsync(IdentityConstants.ApplicationScheme).GetAwaiter().GetResult();
            if (!authResult.Succeeded || authResult.Principal == null)
                return false;

            return SignInManager.IsSignedIn(authResult.Principal);
        }

    }
}
