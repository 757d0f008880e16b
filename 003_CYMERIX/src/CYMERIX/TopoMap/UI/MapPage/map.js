'use strict';
// The TopoMap page: draw an area, set the panel, then Process and Create. Messages go to the host
// through window.chrome.webview; their tags are MapProtocol's (MapBridge.cs).
const host = window.chrome && window.chrome.webview;
const send = message => host && host.postMessage(message);
const $ = id => document.getElementById(id);

const map = L.map('map', { doubleClickZoom: false }).setView([20, 0], 2);
L.tileLayer('https://tile.openstreetmap.org/{z}/{x}/{y}.png', {
  maxZoom: 19, attribution: '&copy; OpenStreetMap contributors'
}).addTo(map);

// Square: click two opposite corners. Polygon: click the vertices, double-click to close.
let shape = 'Square', points = [], closed = false, outline = null;
function draw(extra) {
  const pts = extra ? points.concat([extra]) : points;
  if (outline) outline.remove();
  outline = pts.length < 2 ? null
    : (shape === 'Square' ? L.rectangle(L.latLngBounds(pts), { interactive: false })
      : L.polygon(pts, { interactive: false })).addTo(map);
}
function setShape(value) {
  shape = value === 'Polygon' ? 'Polygon' : 'Square';
  points = []; closed = false; draw();
  document.querySelectorAll('[data-shape]').forEach(b => b.classList.toggle('active', b.dataset.shape === shape));
  $('hint').textContent = shape === 'Square' ? 'Click two opposite corners.' : 'Click the corners; double-click to close.';
}
document.querySelectorAll('[data-shape]').forEach(b => b.onclick = () => setShape(b.dataset.shape));
map.on('click', e => {
  if (closed) { points = []; closed = false; }
  points.push([e.latlng.lat, e.latlng.lng]);
  closed = shape === 'Square' && points.length === 2;
  draw();
});
map.on('mousemove', e => { if (!closed && points.length) draw([e.latlng.lat, e.latlng.lng]); });
map.on('dblclick', () => { if (shape === 'Polygon' && points.length >= 3) { closed = true; draw(); } });

// The panel: one row per PanelSettings field [key, label, kind, choices].
const choices = {
  elevationMode: ['Real', 'SubtractMinimum', 'SubtractReference', 'ProjectShared'],
  referencePoint: ['Center', 'SouthWest', 'SouthEast', 'NorthWest', 'NorthEast'],
  placement: ['BoundsCenter', 'Georeferenced']
};
const fields = [
  ['source', 'Elevation source', 'select'], ['cell', 'Cell size (m, empty: source)', 'number'],
  ['interval', 'Contour interval (m)', 'number'], ['masterEvery', 'Master every', 'number'],
  ['smoothing', 'Smoothing (0-3)', 'number'], ['simplify', 'Simplify (m)', 'number'],
  ['minLength', 'Minimum length (m)', 'number'], ['nativeContours', 'Native contours', 'check'],
  ['modelLines', 'Model lines', 'check'], ['polyline', 'Polylines', 'check'], ['groupLines', 'Group lines', 'check'],
  ['terrainTolerance', 'Terrain tolerance (m)', 'number'], ['sectorize', 'Split into sectors', 'check'],
  ['sectorAuto', 'Automatic sectors', 'check'], ['sectorCount', 'Sectors', 'number'],
  ['typeId', 'Toposolid type', 'select'], ['levelId', 'Level', 'select'],
  ['elevationMode', 'Elevation', 'select'], ['referencePoint', 'Reference point', 'select'],
  ['placement', 'Placement', 'select'], ['useProjectCoordinates', 'Use project coordinates', 'check'],
  ['buildings', 'Buildings', 'check'], ['buildingsEstimated', 'Estimated buildings', 'check'],
  ['buildingHeight', 'Estimated height (m)', 'number'], ['roads', 'Roads', 'check'],
  ['sidewalks', 'Sidewalks', 'check'], ['sidewalkWidth', 'Sidewalk width (m)', 'number'],
  ['keepDownloads', 'Keep downloads', 'check'], ['exportDxf', 'Export DXF', 'check'], ['exportCsv', 'Export CSV', 'check']
];
const nullable = ['cell', 'terrainTolerance'], ids = ['typeId', 'levelId'];
let settings = {};

function buildPanel(init) {
  choices.source = (init.sources || []).map(s => [s.code, s.name]);
  choices.typeId = (init.types || []).map(t => [t.id, t.name]);
  choices.levelId = (init.levels || []).map(l => [l.id, l.name]);
  $('fields').innerHTML = '';
  for (const [key, text, kind] of fields) {
    const label = document.createElement('label');
    const input = document.createElement(kind === 'select' ? 'select' : 'input');
    input.id = 'f-' + key;
    if (kind === 'select') {
      for (const c of choices[key]) input.add(new Option(Array.isArray(c) ? c[1] : c, Array.isArray(c) ? c[0] : c));
      input.value = settings[key];
    } else if (kind === 'check') {
      input.type = 'checkbox'; input.checked = !!settings[key];
    } else {
      input.type = 'number'; input.step = 'any'; input.value = settings[key] == null ? '' : settings[key];
    }
    label.append(text, input);
    $('fields').append(label);
  }
}

function readPanel() {
  for (const [key, , kind] of fields) {
    const input = $('f-' + key);
    if (kind === 'check') settings[key] = input.checked;
    else if (kind === 'select') settings[key] = ids.includes(key) ? Number(input.value) : input.value;
    else settings[key] = input.value === '' ? (nullable.includes(key) ? null : 0) : Number(input.value);
  }
  return settings;
}

let busy = false;
function setBusy(value) {
  busy = value;
  $('process').disabled = value;
  $('cancel').textContent = value ? 'Stop' : 'Cancel';
}
function status(text, error) {
  $('status').textContent = text;
  $('status').className = error ? 'error' : '';
}

$('panel').onchange = () => send({ type: 'settings', shape, settings: readPanel() });
$('process').onclick = () => {
  setBusy(true); $('create').disabled = true; $('progress').value = 0; status('');
  send({ type: 'process', shape, area: closed ? points : null, settings: readPanel() });
};
$('create').onclick = () => send({ type: 'create', settings: readPanel() });
$('cancel').onclick = () => send({ type: 'cancel' });

const handlers = {
  init: m => { settings = m.settings || {}; buildPanel(m); setShape(m.shape); },
  progress: m => { $('progress').value = m.fraction; status(m.message); },
  result: m => {
    setBusy(false); $('progress').value = 1; $('create').disabled = false;
    status(`Zone ${m.zone}, ${m.source}: ${m.min.toFixed(1)}–${m.max.toFixed(1)} m, ${m.points} points `
      + `(${m.columns}×${m.rows}, ${m.cell} m), ${m.contours} contours on ${m.levels} levels.`
      + (m.warnings || []).map(w => '\n' + w).join(''));
  },
  error: m => { setBusy(false); status(m.message, true); }
};
if (host) host.addEventListener('message', e => (handlers[e.data.type] || (() => {}))(e.data));
send({ type: 'init' });
