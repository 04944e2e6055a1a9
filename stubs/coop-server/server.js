// Stand-in for the Weltadex coop server (the game's own Socket.IO server, not rebuilt here):
// answers the coop server check and passes every other "message" on to the other clients.
const http = require("http");
const { Server } = require("socket.io");

const port = Number(process.env.PORT) || 3000;
const httpServer = http.createServer();
const io = new Server(httpServer);

io.on("connection", (socket) => {
    socket.on("message", (text) => {
        if (text === "weltadexGame:require=weltadexCoopServer") {
            socket.emit("message", "weltadexGame:weltadexCoopServer=true");
        } else {
            socket.broadcast.emit("message", text);
        }
    });
});

httpServer.listen(port, () => console.log("coop server listening on " + port));
