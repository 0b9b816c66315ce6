#!/usr/bin/env python3
"""Stand-in for the Flow server, which can't be had here.

Answers GET <path>/preferences, the request of BLSoft.FlowConnect, with the preferences in a JSON
data file (an object of names and values, DBLocation and DBName among them), read at every request.
Usage: flow.py PORT DATAFILE
"""
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

PORT, DATA = int(sys.argv[1]), sys.argv[2]


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        if not self.path.rstrip('/').endswith('/preferences'):
            return self.send_error(404)
        with open(DATA, 'rb') as f:
            content = f.read()
        self.send_response(200)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(content)))
        self.end_headers()
        self.wfile.write(content)


ThreadingHTTPServer(('127.0.0.1', PORT), Handler).serve_forever()
