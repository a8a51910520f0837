/*
 * Builds and runs an ASP.NET Core web host that serves attribute- or convention-routed
 * controllers, binds three configuration sections to options types, and registers five services
 * for injection.
 */
using DrariVan.Models;
using DrariVan.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers();
builder.Services.Configure<ConnectionStringModels>(builder.Configuration.GetSection("ConnectionStrings"));
builder.Services.Configure<Email_ConfigurationModels>(builder.Configuration.GetSection("Email_Configuration"));
builder.Services.Configure<PHP_API>(builder.Configuration.GetSection("PHP_API"));
// Scoped lifetime gives each HTTP request its own instance of each of these services.
builder.Services.AddScoped<UserService>();
builder.Services.AddScoped<ContactService>();
builder.Services.AddScoped<DashboardService>();
builder.Services.AddScoped<GoodsInService>();
builder.Services.AddScoped<OrderpadService>();

var app = builder.Build();
app.MapControllers();
app.Run();
