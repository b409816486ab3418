"""Stand-in for the game's servers: an HTTP proxy on 127.0.0.1 that answers every .example host
itself (https through CONNECT, with a self-signed certificate) and logs each request."""
import hashlib, http.server, io, json, os, socketserver, ssl, subprocess, urllib.parse, zipfile

HERE = os.path.dirname(os.path.abspath(__file__))
PORT = int(os.environ.get("STUBS_PORT", "8888"))
LOG = os.environ.get("STUBS_LOG", os.path.join(HERE, "log.txt"))
CERT, KEY = os.path.join(HERE, "cert.pem"), os.path.join(HERE, "key.pem")
HTTPS_HOSTS = ["service.games-portal.example", "api.channel-login.example", "report.example"]


def cdn(path):
    """The file stubs/cdn/<path>, or for <path>.zip a zip of the folder stubs/cdn/<path>/."""
    local = os.path.join(HERE, "cdn", path.lstrip("/"))
    if os.path.isfile(local):
        return 200, open(local, "rb").read()
    folder = local[:-len(".zip")]
    if not local.endswith(".zip") or not os.path.isdir(folder):
        return 404, b"not found"
    data = io.BytesIO()
    with zipfile.ZipFile(data, "w") as archive:
        for parent, _, files in os.walk(folder):
            for name in files:
                archive.write(os.path.join(parent, name), os.path.relpath(os.path.join(parent, name), folder))
    return 200, data.getvalue()


def login(query):
    channel_param = urllib.parse.parse_qs(query).get("channel_param", [""])[0]
    if not channel_param:
        return {"code": 1, "msg": "channel_param is empty"}
    digest = hashlib.sha256(channel_param.encode()).hexdigest()
    uid, token = str(int(digest[:8], 16)), digest[8:40]
    return {"code": 0, "data": {"uid": uid, "token": token,
                                "app_paramas": ["-uid=" + uid, "-token=" + token]}}


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    tunnel = None

    def do_CONNECT(self):
        self.send_response(200, "Connection established")
        self.end_headers()
        self.wfile.flush()
        context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
        context.load_cert_chain(CERT, KEY)
        self.connection = context.wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile("rb")
        self.wfile = self.connection.makefile("wb")
        self.tunnel = "https://" + self.path.split(":")[0]
        self.close_connection = False

    def do_GET(self):
        self.answer()

    do_POST = do_GET

    def log_message(self, *args):
        pass

    def answer(self):
        url = (self.tunnel or "") + self.path
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace")
        with open(LOG, "a", encoding="utf-8") as log:
            log.write(" ".join([self.command, url, body.replace("\r", "").replace("\n", " ")]).rstrip() + "\n")
        parts = urllib.parse.urlsplit(url)
        status, text = 502, "no stand-in for " + parts.netloc
        if (parts.scheme, parts.netloc, parts.path) == ("https", HTTPS_HOSTS[0], "/api/host"):
            status, text = 200, self.client_address[0]
        elif parts.netloc == HTTPS_HOSTS[1] and parts.path == "/dy/channel/login":
            status, text = 200, json.dumps(login(parts.query))
        elif parts.netloc in ("dssp.analytics.example", "stats.example:8001", HTTPS_HOSTS[2]):
            status, text = 200, json.dumps({"code": 0})
        elif parts.netloc == "cdn.example":
            status, text = cdn(parts.path)
        data = text if isinstance(text, bytes) else text.encode()
        self.send_response(status)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)
        self.wfile.flush()


class Server(socketserver.ThreadingMixIn, http.server.HTTPServer):
    daemon_threads = True


if __name__ == "__main__":
    if not os.path.exists(CERT):
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
                        "-subj", "/CN=stubs-" + os.urandom(4).hex(), "-keyout", KEY, "-out", CERT, "-addext",
                        "subjectAltName=" + ",".join("DNS:" + h for h in HTTPS_HOSTS)],
                       check=True, capture_output=True)
    Server(("127.0.0.1", PORT), Handler).serve_forever()
