"""Stand-in for the Energi Data Service datastore: runs the SQL of
GET /proxy/api/datastore_search_sql?sql=... on the rows of a CSV file."""
import csv
import json
import sqlite3
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

db = sqlite3.connect(":memory:")
db.execute('CREATE TABLE elspotprices ("HourDK" TEXT, "PriceArea" TEXT, "SpotPriceDKK" NUMERIC)')
with open(sys.argv[2], newline="") as f:
    db.executemany("INSERT INTO elspotprices VALUES (:HourDK, :PriceArea, :SpotPriceDKK)", csv.DictReader(f))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if url.path != "/proxy/api/datastore_search_sql":
            return self.send_error(404)
        cursor = db.execute(parse_qs(url.query)["sql"][0])
        columns = [c[0] for c in cursor.description]
        records = [dict(zip(columns, row)) for row in cursor]
        self.send_response(200)
        self.end_headers()
        self.wfile.write(json.dumps({"result": {"records": records}}).encode())


server = HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
print("Listening on 127.0.0.1:" + sys.argv[1], flush=True)
server.serve_forever()
