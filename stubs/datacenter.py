#!/usr/bin/env python3
"""Stand-in for the data-centre API, on 127.0.0.1:<port> (default 8080) serving <folder>.

POST /CallData/Data takes {"token", "telephoneNumber"} with "Authorization: Bearer <token>" (401
without, 400 without a number) and records the call as a JSON line in <folder>/calls.log.
GET /<file> serves the files in <folder>, such as an organisation's logo.
Usage: datacenter.py [port] [folder]"""
import json
import os
import sys
from functools import partial
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer


class DataCentre(SimpleHTTPRequestHandler):
    def do_POST(self):
        if self.path != "/CallData/Data":
            return self.answer(404, "no such api")
        auth = self.headers.get("Authorization", "")
        if not auth.startswith("Bearer ") or not auth[7:].strip():
            return self.answer(401, "a Bearer token is needed")
        try:
            call = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
        except ValueError:
            return self.answer(400, "the body is not JSON")
        if not isinstance(call, dict) or not call.get("telephoneNumber"):
            return self.answer(400, "telephoneNumber is missing")
        record = {"token": call.get("token"), "telephoneNumber": call["telephoneNumber"]}
        with open(os.path.join(self.directory, "calls.log"), "a") as log:
            log.write(json.dumps(record) + "\n")
        self.answer(200, "recorded")

    def answer(self, status, message):
        body = json.dumps({"message": message}).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    folder = os.path.abspath(sys.argv[2] if len(sys.argv) > 2 else ".")
    ThreadingHTTPServer(("127.0.0.1", port), partial(DataCentre, directory=folder)).serve_forever()
