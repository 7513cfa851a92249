#!/usr/bin/env python3
"""Stand-in for the G-Core video management server and for the Vaidio server's image store.

G-Core (HTTPS, basic authentication on every request): GET /api/1/Media/PLC/Events pages the event
types of gcore_events.json; the event, action and image-feed calls are each recorded as one JSON
line in --record and answered 200. Vaidio (HTTPS, --vaidio-port): GET /ainvr/<path> serves the files
under stubs/ainvr. Both use a self-signed certificate made with openssl at start. Loopback only.
"""
import argparse, base64, json, os, ssl, subprocess, tempfile, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

HERE = os.path.dirname(os.path.abspath(__file__))
USER, PASSWORD, AINVR = "sysadmin", "masterkey", os.path.join(HERE, "ainvr")


class GCoreHandler(BaseHTTPRequestHandler):
    def answer(self, status, body=None):
        data = json.dumps(body).encode() if body is not None else b""
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def authorized(self):
        expected = base64.b64encode(f"{USER}:{PASSWORD}".encode()).decode()
        if self.headers.get("Authorization") == "Basic " + expected:
            return True
        self.answer(401, {"message": "Unauthorized"})
        return False

    def do_GET(self):
        if not self.authorized():
            return
        url = urlsplit(self.path)
        if url.path != "/api/1/Media/PLC/Events":
            return self.answer(404)
        query = parse_qs(url.query)
        size = int(query.get("PageSizeLimit", ["1000"])[0])
        index = int(query.get("PageIndex", ["0"])[0])
        with open(os.path.join(HERE, "gcore_events.json")) as f:
            events = json.load(f)
        page = events[index * size:(index + 1) * size]
        self.answer(200, {"pageItems": [{"eventHeader": e} for e in page]})

    def record(self):
        if not self.authorized():
            return
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        path = urlsplit(self.path).path
        if path.startswith("/api/1/Images/feed/"):
            entry = {"method": self.command, "path": path, "imageSize": len(body)}
        elif path.startswith("/api/1/Media/PLC/"):
            entry = {"method": self.command, "path": path, "body": json.loads(body or b"null")}
        else:
            return self.answer(404)
        with lock, open(args.record, "a") as f:
            f.write(json.dumps(entry) + "\n")
        self.answer(200, {"result": "ok"})

    do_POST = do_PUT = record


class VaidioHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        path = urlsplit(self.path).path
        file = os.path.join(AINVR, path[len("/ainvr/"):])
        if not path.startswith("/ainvr/") or not os.path.isfile(file):
            self.send_error(404)
            return
        with open(file, "rb") as f:
            data = f.read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def serve(handler, port, context):
    server = ThreadingHTTPServer(("127.0.0.1", port), handler)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    threading.Thread(target=server.serve_forever, daemon=True).start()


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=13333)
    parser.add_argument("--record", default="gcore_record.jsonl")
    parser.add_argument("--vaidio-port", type=int, default=8443)
    args = parser.parse_args()
    lock = threading.Lock()
    certdir = tempfile.mkdtemp()
    cert, key = os.path.join(certdir, "cert.pem"), os.path.join(certdir, "key.pem")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "1", "-subj", "/CN=localhost",
                    "-keyout", key, "-out", cert], check=True, capture_output=True)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    serve(GCoreHandler, args.port, context)
    serve(VaidioHandler, args.vaidio_port, context)
    print(f"G-Core stand-in on https://127.0.0.1:{args.port}, Vaidio images on https://127.0.0.1:{args.vaidio_port}/ainvr/", flush=True)
    threading.Event().wait()
