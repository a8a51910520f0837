/*
 * Serves two GET endpoints for a customer's dashboard: a monthly chart series and a record-count
 * summary. Each passes customer_id unchanged to DashboardService and turns any exception into a
 * 404.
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
    public class DashboardController : ControllerBase
    {
        private readonly DashboardService dashboardServices_;

        public DashboardController(DashboardService dashboardServices)
        {
            dashboardServices_ = dashboardServices;
        }

        [HttpGet("GetMonthlyAmchart")]
        public async Task<ActionResult<List<GraphModels>>> GetMonthlyAmchart(string customer_id)
        {
            try
            {
                // customer_id comes from the query string and is null when omitted. It is passed
                // on without checks.
                return await dashboardServices_.GetMonthlyAmchart(customer_id);
            }
            catch (Exception)
            {
                return NotFound();
            }

        }

        [HttpGet("CountTotalRecord")]
        public async Task<ActionResult<DashboardCount>> CountTotalRecord(string customer_id)
        {
            try
            {
                return await dashboardServices_.CountTotalRecord(customer_id);
            }
            catch (Exception)
            {
                // A 404 here means the service threw, not that the customer has no records.
                return NotFound();
            }

        }

    }
}
