'use strict';
// The TopoMap page: draw an area, set the panel, then Process and Create. Messages go to the host
// through window.chrome.webview; their tags are MapProtocol's (MapBridge.cs).
const host = window.chrome && window.chrome.webview;
const send = message => host && host.postMessage(message);
// A picked file goes along as an additional object, from which the host takes its path.
const sendFile = (message, file) => host && host.postMessageWithAdditionalObjects(message, [file]);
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
  ['useContext', 'Urban context (OpenStreetMap)', 'check'],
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

// The urban context of the processed area, drawn as the create step would build it.
const contextLayer = L.layerGroup().addTo(map);
const contextKeys = ['useContext', 'buildings', 'buildingsEstimated', 'buildingHeight', 'roads', 'sidewalks', 'sidewalkWidth'];
function loadContext() {
  contextLayer.clearLayers();
  $('context').textContent = '';
  if (settings.useContext && !$('create').disabled) send({ type: 'context', settings });
}

$('panel').onchange = e => {
  send({ type: 'settings', shape, settings: readPanel() });
  if (contextKeys.includes(e.target.id.slice(2))) loadContext();
};
// The key is sent once, when typed; a blank one clears the saved key.
$('apiKey').onchange = e => {
  send({ type: 'settings', shape, settings: { ...readPanel(), apiKey: e.target.value } });
  e.target.placeholder = e.target.value.trim() ? 'Saved' : 'None saved';
  e.target.value = '';
};

// Coordinates: the text goes one row per line; a KML/KMZ file goes to the host, a text file into the box.
const coordsMessage = () => ({ type: 'coords', purpose: $('c-format').value, zone: $('c-zone').value,
  rows: $('c-text').value.split('\n').map((a, i) => ({ line: i + 1, a })) });
$('c-read').onclick = () => send(coordsMessage());
$('c-file').onchange = e => {
  const file = e.target.files[0];
  if (file && /\.km[lz]$/i.test(file.name)) sendFile(coordsMessage(), file);
  else if (file) file.text().then(text => { $('c-text').value = text; send(coordsMessage()); });
  e.target.value = '';
};
$('l-file').onchange = e => {
  if (e.target.files[0]) sendFile({ type: 'localFile' }, e.target.files[0]);
  e.target.value = '';
};
$('l-clear').onclick = () => { settings.localFile = null; $('l-info').textContent = ''; };
$('process').onclick = () => {
  setBusy(true); $('create').disabled = true; $('progress').value = 0; status('');
  send({ type: 'process', shape, area: closed ? points : null, settings: readPanel() });
};
$('create').onclick = () => send({ type: 'create', settings: readPanel() });
$('cancel').onclick = () => send({ type: 'cancel' });

const handlers = {
  init: m => {
    settings = m.settings || {}; buildPanel(m); setShape(m.shape);
    $('apiKey').placeholder = m.hasApiKey ? 'Saved' : 'None saved';
    handlers.license(m.license);
  },
  progress: m => { $('progress').value = m.fraction; status(m.message); },
  result: m => {
    setBusy(false); $('progress').value = 1; $('create').disabled = false;
    status(`Zone ${m.zone}, ${m.source}: ${m.min.toFixed(1)}–${m.max.toFixed(1)} m, ${m.points} points `
      + `(${m.columns}×${m.rows}, ${m.cell} m), ${m.contours} contours on ${m.levels} levels.`
      + (m.warnings || []).map(w => '\n' + w).join(''));
    loadContext();
  },
  coords: m => {
    $('c-errors').replaceChildren(...(m.rows || []).filter(r => !r.ok)
      .map(r => Object.assign(document.createElement('li'), { textContent: `Line ${r.line}: ${r.error}` })));
    if (m.error) return status(m.error, true);
    $('c-zone').value = m.zone;
    if (m.file) $('c-text').value = m.rows.map(r => r.a + '\t' + r.b).join('\n');
    setShape(m.points.length > 2 ? 'Polygon' : 'Square');
    points = m.points; closed = points.length > 1; draw();
    map.fitBounds(points);
  },
  localFile: m => {
    if (m.error) return status(m.error, true);
    settings.localFile = m.path;
    $('l-info').textContent = `${m.name}: ${m.info}`;
    map.fitBounds([[m.bounds[0], m.bounds[1]], [m.bounds[2], m.bounds[3]]]);
  },
  context: m => {
    if (m.error) return void ($('context').textContent = m.error);
    const add = (rings, color) => L.polygon(rings.map(r => r.map(p => [p[1], p[0]])), { color, weight: 1, interactive: false }).addTo(contextLayer);
    m.roads.forEach(a => add(a, '#666'));
    m.sidewalks.forEach(a => add(a, '#bbb'));
    m.items.forEach(b => add([b.pts], b.est ? '#e80' : '#c00'));
    $('context').textContent = `${m.items.length} buildings (height: ${m.tagged} tagged, ${m.levels} from levels, ${m.estimated} estimated); `
      + `${m.roadCount} roads (${m.roadsWithWidth} of known width): ${m.roadArea.toFixed(0)} m² of road, ${m.sidewalkArea.toFixed(0)} m² of sidewalk.`;
  },
  update: m => {
    const notice = $('notice');
    notice.hidden = false;
    notice.textContent = `TopoMap ${m.version} is out (this is ${m.current}${m.critical ? '; an important update' : ''}). `
      + (m.notes || []).map(n => '\n• ' + n).join('') + '\n';
    notice.append(Object.assign(document.createElement('a'), { href: m.page, target: '_blank', textContent: 'What is new' }));
  },
  license: m => { $('license').textContent = 'Plan: ' + m.plan; },
  error: m => { setBusy(false); status(m.message, true); }
};
if (host) host.addEventListener('message', e => (handlers[e.data.type] || (() => {}))(e.data));
send({ type: 'init' });
