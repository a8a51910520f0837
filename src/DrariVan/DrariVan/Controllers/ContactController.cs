/*
 * Exposes one POST endpoint for the contact form. It takes a Contacts body, passes its fields to
 * ContactService.SubmitContactForm and returns the service's SendEmailNotification. Any exception
 * becomes a 404.
 */
using Microsoft.AspNetCore.Mvc;
using DrariVan.Models;
using DrariVan.Services;
using System;
using System.Threading.Tasks;

namespace DrariVan.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ContactController : ControllerBase
    {
        private readonly ContactService contactServices_;

        public ContactController(ContactService contactServices)
        {
            contactServices_ = contactServices;
        }

        [HttpPost("SubmitContactForm")]
        public async Task<ActionResult<SendEmailNotification>> SubmitContactForm(Contacts addContact)
        {
            SendEmailNotification Result = new SendEmailNotification();
            try
            {
                // Ten of the model's fields go to the service in this fixed order, and all are
                // strings, so a swap would still compile. Id and Res_Msg are never sent.
                Result = await contactServices_.SubmitContactForm(addContact.Contact_acno, addContact.Contact_email, addContact.Contact_name, addContact.Contact_comments, addContact.Contact_querytype, addContact.Request_callback, addContact.customer_id, addContact.Visit_Startdate, addContact.Visit_Time, addContact.Created_by);
                return Result;
            }
            catch (Exception)
            {
                // A 404 here only means the service threw. It does not mean a contact record was
                // missing.
                return NotFound();
            }
        }
    }
}
