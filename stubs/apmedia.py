#!/usr/bin/env python3
"""Stand-in for the AP Media API server, which needs the network and a paid key.

Serves the three calls the reader makes, .../content/feed?q=productid:N or q=followedtopicid:N
(with page_size) and .../account/followedtopics, from a JSON data file read at every request:
{"products": {"N": [items]}, "followedtopics": [{"id": N, "name": "...", "items": [items]}]},
an item being {"itemid": "...", "headline": "...", "headline_extended": "..."}.
A request whose apikey header is not KEY gets 401.
Usage: apmedia.py PORT KEY DATAFILE
"""
import json, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

PORT, KEY, DATA = int(sys.argv[1]), sys.argv[2], sys.argv[3]


def wrap(item):
    return {'item': {'altids': {'itemid': item['itemid']}, 'headline': item.get('headline'),
                     'headline_extended': item.get('headline_extended')}}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        if self.headers.get('apikey') != KEY:
            return self.answer(401, {'error': {'code': 401, 'message': 'Invalid API key'}})
        with open(DATA, encoding='utf-8') as f:
            data = json.load(f)
        url = urlparse(self.path)
        args = parse_qs(url.query)
        if url.path.endswith('/account/followedtopics'):
            topics = [{'id': t['id'], 'name': t['name']} for t in data['followedtopics']]
            return self.answer(200, {'data': {'followedtopics': topics}})
        if not url.path.endswith('/content/feed') or ':' not in args.get('q', [''])[0]:
            return self.answer(404, {'error': {'code': 404, 'message': 'Not found'}})
        field, value = args['q'][0].split(':', 1)
        if field == 'productid':
            items = data['products'].get(value, [])
        else:
            items = next((t['items'] for t in data['followedtopics'] if str(t['id']) == value), [])
        size = int(args.get('page_size', ['10'])[0])
        self.answer(200, {'data': {'items': [wrap(i) for i in items[:size]]}})

    def answer(self, status, body):
        content = json.dumps(body).encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(content)))
        self.end_headers()
        self.wfile.write(content)


ThreadingHTTPServer(('127.0.0.1', PORT), Handler).serve_forever()
