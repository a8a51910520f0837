/*
 * Exposes read endpoints for goods-in data and one file endpoint, each passing its arguments
 * straight to GoodsInService. The paged lists take start, length, sortColumn and
 * sortColumnDirection as raw strings, so any parsing or range checking happens in the service. The
 * async list actions turn any exception into a 404. Uploadfiles does the same but calls the
 * service synchronously.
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
    public class GoodsInController : ControllerBase
    {
        private readonly GoodsInService goodsinServices_;

        public GoodsInController(GoodsInService goodsinServices)
        {
            goodsinServices_ = goodsinServices;
        }

        [HttpGet("FirstGoodsInOrders")]
        public async Task<ActionResult<List<OrdersModels>>> FirstGoodsInOrders(string start, string length, string StartDate, string EndDate, string SearchText, string sortColumn, string sortColumnDirection, string customer_id)
        {
            try
            {
                // Eight query values go through in this order. The order must match the service
                // signature, since all are strings and a swap would still compile.
                return await goodsinServices_.FirstGoodsInOrders(start, length, StartDate, EndDate, SearchText, sortColumn, sortColumnDirection, customer_id);
            }
            catch (Exception)
            {
                return NotFound();
            }

        }

        [HttpGet("GetGoodsIn")]
        public async Task<ActionResult<List<GoodsInModels>>> GetGoodsIn(string start, string length, string Order_id, string sortColumn, string sortColumnDirection)
        {
            try
            {
                // This route's name differs from the service method it calls,
                // GetGoodsInFromLogicProcessor.
                return await goodsinServices_.GetGoodsInFromLogicProcessor(start, length, Order_id, sortColumn, sortColumnDirection);
            }
            catch (Exception)
            {
                return NotFound();
            }

        }

        [HttpGet("GetOrdersHistory")]
        public async Task<ActionResult<List<GoodsInModels>>> GetOrdersHistory(string start, string length, string Order_id, string Product_Id, string Order_Seq, string sortColumn, string sortColumnDirection)
        {
            try
            {
                return await goodsinServices_.GetOrdersHistory(start, length, Order_id, Product_Id, Order_Seq, sortColumn, sortColumnDirection);
            }
            catch (Exception)
            {
                return NotFound();
            }

        }

        /// <summary>
        /// A GET whose Type and FilePath come from the query string. The service's result list is
        /// returned directly, and the request thread is blocked until the service finishes.
        /// </summary>
        [HttpGet("Uploadfiles")]
        public ActionResult<List<SendEmailNotification>> Uploadfiles(string Type, string FilePath)
        {
            try
            {
                return goodsinServices_.Uploadfiles(Type, FilePath);
            }
            catch (Exception)
            {
                return NotFound();
            }

        }
    }
}
