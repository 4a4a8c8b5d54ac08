using Procurement.EntityFrameworkCore.SqlRepositories;

var builder = WebApplication.CreateBuilder(args);
// a POST with no body at all reaches the actions, whose own check answers it with 400
builder.Services.AddControllers(options => options.AllowEmptyInputInBodyModelBinding = true);
builder.Services.AddScoped<ISqlRepository, SqlRepository>();

var app = builder.Build();
app.MapControllers();
app.Run();

public partial class Program { }
