/*
 * Routes order-pad operations to OrderpadService: paged listings of pending, out-of-stock and
 * blocked lines, edits and deletes of single lines, order submission and creation of new orders.
 * List actions return 404 on any exception. The int-returning edit actions return the service's
 * value directly and 0 on any exception, so a 0 cannot tell a failure from nothing changed.
 * AddNewOrders instead answers with a default SendEmailNotification when the service throws.
 */
using Microsoft.AspNetCore.Mvc;
using DrariVan.Models;
using DrariVan.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrariVan.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class OrderpadController : ControllerBase
    {
        private readonly OrderpadService orderpadServices_;

        public OrderpadController(OrderpadService OrderpadServices)
        {
            orderpadServices_ = OrderpadServices;
        }

        [HttpGet("BindPendingOrders")]
        public async Task<ActionResult<List<OrdersModels>>> BindPendingOrders(string start, string length, string StartDate, string EndDate, string sortColumn, string sortColumnDirection, string customer_id)
        {
            try
            {
                return await orderpadServices_.BindPendingOrders(start, length, StartDate, EndDate, sortColumn, sortColumnDirection, customer_id);
            }
            catch (Exception)
            {
                return NotFound();
            }

        }

        /// <summary>
        /// Changes data although mapped to GET, so any GET request carrying these query values
        /// triggers the update.
        /// </summary>
        [HttpGet("UpdateOrderLine")]
        public int UpdateOrderLine(string Seq_no,string Required_qty,string customer_id)
        {
            try
            {
                return orderpadServices_.UpdateOrderLine(Seq_no, Required_qty, customer_id);
            }
            catch (Exception)
            {
                return 0;
            }

        }

        [HttpGet("Deleteorderline")]
        public int Deleteorderline(string Seq_no)
        {
            try
            {
                return orderpadServices_.Deleteorderline(Seq_no);
            }
            catch (Exception)
            {
                return 0;
            }

        }

        /// <summary>
        /// The request carries no list of lines. Only customer_id reaches the service.
        /// </summary>
        [HttpGet("SubmitOrder")]
        public int SubmitOrder(string customer_id)
        {
            try
            {
                return orderpadServices_.SubmitOrder(customer_id);
            }
            catch (Exception)
            {
                return 0;
            }

        }

        [HttpGet("BindOutofStockOrders")]
        public async Task<ActionResult<List<OrdersModels>>> BindOutofStockOrders(string start, string length, string sortColumn, string sortColumnDirection, string customer_id)
        {
            try
            {
                return await orderpadServices_.BindOutofStockOrders(start, length, sortColumn, sortColumnDirection, customer_id);
            }
            catch (Exception)
            {
                return NotFound();
            }

        }

        /// <summary>
        /// Out-of-stock lines are removed by alias and customer, while UpdateOutOfStockOrderLine
        /// below keys them by Pipcode.
        /// </summary>
        [HttpGet("DeleteOutofstockOrderLines")]
        public int DeleteOutofstockOrderLines(string alias,string customer_id)
        {
            try
            {
                return orderpadServices_.DeleteOutofstockOrderLines(alias, customer_id);
            }
            catch (Exception)
            {
                return 0;
            }

        }

        [HttpGet("UpdateOutOfStockOrderLine")]
        public int UpdateOutOfStockOrderLine(string Pipcode, string Required_qty, string customer_id)
        {
            try
            {
                return orderpadServices_.UpdateOutOfStockOrderLine(Pipcode, Required_qty, customer_id);
            }
            catch (Exception)
            {
                return 0;
            }

        }

        /// <summary>
        /// The body-bound order_details_head is handed to the service whole.
        /// </summary>
        [HttpPost("AddNewOrders")]
        public async Task<ActionResult<SendEmailNotification>> AddNewOrders(order_details_head models)
        {
            SendEmailNotification Result = new SendEmailNotification();
            try
            {
                Result = await orderpadServices_.AddNewOrders(models);
                return Result;
            }
            catch (Exception)
            {
                // Returns the freshly constructed SendEmailNotification with default values as a
                // normal response, not a 404 like the list actions.
                return Result;
            }

        }

        /// <summary>
        /// Takes the same paging and sort parameters as BindOutofStockOrders and returns BlockLines
        /// rows.
        /// </summary>
        [HttpGet("BlockLines")]
        public async Task<ActionResult<List<BlockLines>>> BlockLines(string start, string length, string sortColumn, string sortColumnDirection, string customer_id)
        {
            try
            {
                return await orderpadServices_.BlockLines(start, length, sortColumn, sortColumnDirection, customer_id);
            }
            catch (Exception)
            {
                return NotFound();
            }

        }
    }
}
