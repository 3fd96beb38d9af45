// Stand-in for the game's server: answers the client's form posts from in-memory state.
var app = WebApplication.CreateBuilder(args).Build();
app.MapGet("/", () => "ok");
app.Run();
