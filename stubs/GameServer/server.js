// Stand-in for the game's server, which is not part of this project: a plain server that lets the
// game's code run. One process on 127.0.0.1:8081 serves the API (form-encoded POSTs answered with
// {"error": null | {code, message}, "result": ...}), the static files (checksum.json and the bundles it
// lists, which hold no art, the avatars players upload, and the location editor's layouts and object definitions) and socket.io. Data comes from data/*.json; each player's state is kept
// in memory and every answer is computed from the request. A second listener on port 80 stands in for
// the event log's collector (event-log.example): it appends each POSTed body to event-log.txt and answers 200.
'use strict';
const http = require('http');
const crypto = require('crypto');
const fs = require('fs');
const path = require('path');
const { Server } = require('socket.io');

const items = JSON.parse(fs.readFileSync(path.join(__dirname, 'data', 'items.json'), 'utf8'));
const world = JSON.parse(fs.readFileSync(path.join(__dirname, 'data', 'world.json'), 'utf8'));
const HOST = process.env.GAME_SERVER_HOST || '127.0.0.1';
const PORT = Number(process.env.GAME_SERVER_PORT || 8081);
const MIN_VERSION = process.env.GAME_MIN_VERSION || '0.0.0';
const LATEST_VERSION = process.env.GAME_LATEST_VERSION || MIN_VERSION;
const SOFT_PER_HARD = 100;
const EVENT_LOG_PORT = Number(process.env.EVENT_LOG_PORT || 80);

const avatars = new Map();    // cid -> the PNG of the character's avatar, as uploaded
const requests = new Map();   // pair interaction request id -> the request, until it is answered or cancelled
const accounts = new Map();   // publicId -> { token, sessionId, cid }
const characters = new Map(); // cid -> character state
const locations = new Map();  // "type:instance" -> { type, id, grid, floor, wall, objects, players: Map cid -> coords }
const sockets = new Map();    // cid -> Set of sockets
const globalChat = [];
const privateChats = [];      // { message_id, sender_id, rcid, text, time, read }
const events = world.events.map(e => Object.assign({ created_ts: now(), updated_ts: now(), end_ts: now() + e.duration, players: 0, participants: [] }, e));
let nextId = 1000;
let nonce = 0;

function now() { return Math.floor(Date.now() / 1000); }
function findDefinition(type, id) { return (items[type] || []).find(d => d.item_id === id); }
function money(c) { return { soft_currency: c.soft, hard_currency: c.hard, recycles: c.recycles }; }

function emit(cid, event, data) {
    // The client drops a payload equal to one of its last messages, so each push carries a nonce.
    const payload = Object.assign({ server_ts: String(now()) + '.' + (nonce++) }, data);
    (sockets.get(cid) || new Set()).forEach(s => s.emit(event, payload));
}
function emitToLocation(loc, event, data, exceptCid) {
    loc.players.forEach((_, cid) => { if (cid !== exceptCid) emit(cid, event, data); });
}

// ---- characters ----------------------------------------------------------------------------
function createCharacter(account, sex, presetId) {
    const cid = nextId++;
    const preset = world.presets.find(p => p.preset_id === presetId) || world.presets.find(p => p.sex === sex) || world.presets[0];
    const c = {
        cid, uid: account.publicId, name: '', is_name_changed: 0, sex, soft: 500, hard: 20, recycles: 10, charisma: 5,
        experience: 0, level: 1, wear: [], body: [], inventory: { subject: {}, bodyPart: {}, object: {} }, bundles: {},
        // The character's interactions by id (the client matches them to the definitions): those of the unlocked sets.
        actions: Array.from(new Set(world.interaction_sets.filter(s => s.is_unlocked).flatMap(s => [s.single, s.pair]))), collections: {},
        location: { type: 'home', instance_id: cid }, coords: { x: 1, y: 1 }, event_id: null, offices: {}, cooldowns: {},
        quests: world.quests.map((q, i) => ({ id: i + 1, def: q.def, status: 'active', started_ts: now(),
            stages: q.stages.map(s => ({ def: s.def, status: 'active', amount: 0, started_ts: now(), skip_price: s.skip_price })) })),
        finished: [], dance: null, dance_rating: 100, dance_count: 0
    };
    preset.items.forEach(it => {
        addItem(c, it.type, it.item_id, it.pattern_id, 1);
        (it.type === 'subject' ? c.wear : c.body).push({ item_id: it.item_id, pattern_id: it.pattern_id });
    });
    addItem(c, 'object', 'sofa', 'default', 1);
    addItem(c, 'object', 'table', 'default', 1);
    addItem(c, 'object', 'floor_wood', 'default', 1);
    addItem(c, 'object', 'wall_paint', 'default', 1);
    characters.set(cid, c);
    account.cid = cid;
    return c;
}

function addItem(c, type, id, pattern, amount) {
    const kind = c.inventory[type];
    if (!kind) return;
    kind[id] = kind[id] || {};
    kind[id][pattern] = (kind[id][pattern] || 0) + amount;
}
function owned(c, type, id, pattern) { return ((c.inventory[type] || {})[id] || {})[pattern] || 0; }

function levelOf(c) { return { experience: c.experience, progress: c.experience % 100, level: c.level, next_lvl_exp: c.level * 100 }; }
function publicState(c) {
    return {
        avatar: c.avatar || '', cid: c.cid, name: c.name, sex: c.sex, wear_items: c.wear, body_items: c.body, color: '', tasks: [],
        stats: { charisma: c.charisma }, level: levelOf(c), money: money(c), is_payer: false,
        dance_rating: c.dance_rating, dance_count: c.dance_count, in_dance_battle: c.dance !== null
    };
}
function myState(c) {
    const ev = c.event_id === null ? null : events.find(e => e.id === c.event_id);
    return Object.assign(publicState(c), {
        is_name_changed: c.is_name_changed, current_location: c.location,
        event_data: ev ? { eventId: ev.id, ownerId: ev.owner_id, softPrice: ev.create_price, joinPrice: ev.join_price } : null,
        actions: c.actions,
        // A set's reward taken, as the client reads "collected"; a set whose items are all owned is Full only once its last item comes in play.
        collections: items.collection.map(col => ({ collection_id: col.collection_id, reward: !!c.collections[col.collection_id], collected: !!c.collections[col.collection_id] })),
        reward_limit: { refresh: 10, current_limit: 0, max: 100, updated_ts: now() }
    });
}
function characterInfo(c) {
    return { cid: c.cid, character_name: c.name, sex: c.sex, level: c.level, online: sockets.has(c.cid), avatar: c.avatar || '', status: '', message: '' };
}
function isCollected(c, col) {
    const types = { Subject: 'subject', Object: 'object', BodyPart: 'bodyPart' };
    return col.items.every(it => owned(c, types[it.type], it.item_id, it.pattern_id) > 0);
}

function charge(c, soft, hard) {
    if (c.soft < soft || c.hard < hard) return false;
    c.soft -= soft;
    c.hard -= hard;
    emit(c.cid, 'event:character:currency:update', { cid: c.cid, uid: c.uid, currency: money(c) });
    return true;
}
function reward(c, r) {
    if (!r) return;
    c.experience += r.experience || 0;
    while (c.experience >= c.level * 100) {
        c.level++;
        // The level's reward from the data (the last one listed for the levels beyond), shown by the level window and paid.
        const levelReward = world.level_rewards[Math.min(c.level - 2, world.level_rewards.length - 1)];
        emit(c.cid, 'event:character:level:update', { cid: c.cid, uid: c.uid, level: levelOf(c), reward: levelReward });
        c.charisma += levelReward.stats.charisma;
        emit(c.cid, 'event:character:stats:update', { cid: c.cid, uid: c.uid, stats: { charisma: c.charisma } });
    }
    emit(c.cid, 'event:character:experience:update', { cid: c.cid, uid: c.uid, experience: c.experience, progress: c.experience % 100, next_lvl_exp: c.level * 100 });
    (r.items || []).forEach(it => {
        addItem(c, it.type, it.item_id, it.pattern_id, 1);
        emit(c.cid, 'event:character:item:add', { item: { type: it.type, item_id: it.item_id, pattern_id: it.pattern_id, amount: 1 } });
    });
    if (r.money) {
        c.soft += r.money.soft_currency || 0;
        c.hard += r.money.hard_currency || 0;
        c.recycles += r.money.recycles || 0;
        emit(c.cid, 'event:character:currency:update', { cid: c.cid, uid: c.uid, currency: money(c) });
    }
}
function tickets(kind) {
    return Object.keys(kind).map(id => ({ item_id: id, patterns: Object.keys(kind[id]).map(p => ({ patternId: p, count: kind[id][p] })) }));
}

// ---- locations -----------------------------------------------------------------------------
function location(type, instance) {
    const key = type + ':' + instance;
    if (!locations.has(key)) {
        const template = world.locations[type] || world.locations.club;
        locations.set(key, {
            type, id: instance, grid: [template.grid_size_x, template.grid_size_y], floor: { item_id: template.floor, pattern_id: 'default' },
            wall: { item_id: template.wall, pattern_id: 'default' }, wallId: nextId++, npc: template.npc, top: template.top_background, bottom: template.bottom_background,
            objects: template.objects.map(o => Object.assign({ id: nextId++ }, o)), players: new Map()
        });
    }
    return locations.get(key);
}
function publicInstance(type) { return 100 + Object.keys(world.locations).concat(type).indexOf(type); }
// No instance (the client's default 0, or -1) means the player's own home or the public instance of the place.
function resolveLocation(c, type, id) { return type === 'home' ? location('home', id > 0 ? id : c.cid) : location(type, id > 0 ? id : publicInstance(type)); }
function locationAnswer(loc) {
    return {
        grid_size_x: loc.grid[0], grid_size_y: loc.grid[1],
        floors: [{ id: 1, item_id: loc.floor.item_id, pattern_id: loc.floor.pattern_id, coordinates: { x: 0, y: 0 }, rotation: 0, width: loc.grid[0], height: loc.grid[1] }],
        // The walls come as one more placed object at the corner.
        objects: loc.objects.concat([Object.assign({ id: loc.wallId, x: 0, y: 0, rotation: 0 }, loc.wall)])
            .map(o => ({ id: o.id, item_id: o.item_id, x: String(o.x), y: String(o.y), rotation: o.rotation, pattern_id: o.pattern_id })),
        characters: Array.from(loc.players, ([cid, xy]) => ({ id: cid, coords: xy })),
        npc: loc.npc, respawn: { x: 1, y: 1 }, top_background: loc.top, bottom_background: loc.bottom
    };
}
function moveTo(c, loc) {
    const old = locations.get(c.location.type + ':' + c.location.instance_id);
    if (old && old !== loc && old.players.delete(c.cid)) emitToLocation(old, 'event:location:character:leave', { cid: c.cid });
    if (!loc.players.has(c.cid)) {
        loc.players.set(c.cid, { x: 1, y: 1 });
        emitToLocation(loc, 'event:location:character:enter', { cid: c.cid }, c.cid);
    }
    c.location = { type: loc.type, instance_id: loc.id };
}

// ---- office --------------------------------------------------------------------------------
function office(c, depId) {
    const dep = world.departments.find(d => d.dep_id === depId);
    if (!dep) return null;
    if (!c.offices[depId]) c.offices[depId] = { exp: 0, level: 1, slots: dep.tasks.map(() => ({ status: 1, started: 0 })) };
    const o = c.offices[depId];
    o.slots.forEach((s, i) => { if (s.status === 2 && now() >= s.started + dep.tasks[i].duration) s.status = 3; });
    return { dep, o };
}
function taskAnswer(dep, o, i) {
    const t = dep.tasks[i];
    return { id: i, title: t.title, status: o.slots[i].status, type: t.type, duration: t.duration, department: dep.dep_id, started_ts: o.slots[i].started, reward: t.reward };
}
function departmentAnswer(c, dep) {
    const { o } = office(c, dep.dep_id);
    return { dep_id: dep.dep_id, title: dep.title, require_level: dep.require_level, state: c.level >= dep.require_level ? 1 : 0, current_exp: o.exp,
        next_level: o.level * 100, level: o.level, max_level: dep.max_level, icon: dep.icon, reward: dep.reward, tasks: dep.tasks.map((_, i) => taskAnswer(dep, o, i)) };
}
function tasksUpdate(c, dep, o) {
    const tasks = {};
    dep.tasks.forEach((_, i) => { tasks[String(i)] = taskAnswer(dep, o, i); });
    emit(c.cid, 'event:office:department:tasks:update', { dep: dep.dep_id, tasks });
}

// ---- dance ---------------------------------------------------------------------------------
function emitRound(c) {
    const d = world.dance;
    emit(c.cid, 'event:timeline:created', { bot_score: botScore(), round: c.dance.round, timeline: d.timeline, bot_timeline: d.bot_timeline, bot_charisma_multi: 1, player_charisma_multi: 1 + c.charisma / 100 });
}

// The bot's round, scored by the same rules as a player's, with the points' window as wide as the battle scene's.
function botScore() {
    const rows = scoreDanceTest(world.dance.timeline, world.dance.bot_timeline, 1, world.dance.delta);
    return rows.length ? rows[rows.length - 1].track_score_after : 0;
}

// Scores a recorded round as the dance rules do: each action point has a window as wide as the
// given delta or else the smallest gap between points, centred on it; the first input inside a window is rated by where it
// falls (the accuracy bands, in percent of the window) and must name the point's action; a point
// that nobody touched fails when its window ends. One row per scored point, in order.
function scoreDanceTest(timeline, input, difficulty, windowWidth) {
    const byTime = new Map();
    timeline.flatMap(s => s.timeline).sort((x, y) => x.time - y.time).forEach(p => { if (!byTime.has(p.time)) byTime.set(p.time, { ...p, judged: false }); });
    const points = Array.from(byTime.values());
    let delta = Number.MAX_SAFE_INTEGER;
    for (let i = 1; i < points.length; i++) delta = Math.min(delta, points[i].time - points[i - 1].time);
    if (windowWidth) delta = windowWidth;
    const half = delta * 0.5, tiers = world.dance.multi, rows = [];
    let score = 0, multi = 1, failed = false;
    const rate = (p, time, id, band) => {
        const action = world.dance.actions.find(a => a.action_id === p.id);
        const success = band !== null && band.multiplier > 0 && id === p.id;
        const before = score, multiBefore = multi;
        if (success) {
            score += Math.floor(action.points * multi * difficulty * band.multiplier);
            multi = Math.min(multi + Math.trunc(action.multiplier), tiers[tiers.length - 1].limit);
            failed = false;
        } else {
            let t = 0;
            for (; t < tiers[t].limit; ++t) if (tiers[t].limit >= multi) break;
            if (multi !== tiers[t].limit || failed) {
                multi -= tiers[t].decrease;
                if (t !== 0 && multi < tiers[t - 1].limit) multi = tiers[t - 1].limit;
            }
            failed = true;
        }
        p.judged = true;
        rows.push({ time, id, origin: { id: p.id, left: p.time - half, right: p.time + half, origin: p.time }, score_mp: multiBefore, track_score_before: before,
            offset: time - p.time, accuracy_mp: band ? band.multiplier : 0, base_score: action.points, difficulty_mp: difficulty, action_mp: action.multiplier,
            compare_result: success ? 'True' : 'False', p_score: score - before, track_score_after: score });
    };
    const expire = until => points.filter(p => !p.judged && p.time + half < until).forEach(p => rate(p, Math.trunc(p.time + half) + 1, 'dance machin failer', null));
    input.forEach(e => {
        expire(e.time);
        const p = points.find(x => e.time >= x.time - Math.trunc(half) && e.time <= x.time + Math.trunc(half));
        if (!p || p.judged) return;
        const value = (e.time - (p.time - half)) / delta * 100;
        const bands = world.dance.accuracy;
        rate(p, e.time, e.id, bands.find(b => value >= b.min && value < b.max) || bands[bands.length - 1]);
    });
    expire(Number.MAX_SAFE_INTEGER);
    return rows;
}

// ---- quests --------------------------------------------------------------------------------
function questAnswer(q) {
    return { id: q.id, def: q.def, status: q.status, started_ts: q.started_ts, event_id: null, join_price: null, create_price: null,
        stages: q.stages.map(s => ({ def: s.def, status: s.status, amount: s.amount, started_ts: s.started_ts, skip_price: s.skip_price })) };
}
// Advances the player's active stages of an action type whose targets hold the value (any value for a stage with none).
function questAction(c, type, value) {
    c.quests.filter(q => q.status === 'active').forEach(q => q.stages
        .filter(s => s.status === 'active' && s.def.type === type && (s.def.target.length === 0 || s.def.target.includes(value)))
        .forEach(s => advanceStage(c, q, s, 1)));
}
function advanceStage(c, q, s, amount) {
    s.amount = Math.min(s.def.count, s.amount + amount);
    if (s.amount >= s.def.count) s.status = 'success';
    emit(c.cid, 'event:stage:state:update', { id: q.id, skip_price: s.skip_price, count: s.amount, stageId: s.def.sid, status: s.status });
    if (s.status === 'success') reward(c, s.def.rewards);
    if (q.status === 'active' && q.stages.every(st => st.def.optional || st.status === 'success')) {
        q.status = 'success';
        emit(c.cid, 'event:quest:status:update', { id: q.id, status: q.status });
    }
}

// ---- leaderboard ---------------------------------------------------------------------------
// A season lasts season_days. A player who meets the requirements (dance rating and quest) is in its boards,
// ranked by rating (its group is its ten of the ranks: 1-10, 11-20...), and at its end keeps both boards as they stood until the
// reward of its tiers is taken.
const board = world.leaderboard;
let seasonEnd = now() + board.season_days * 86400;
const entered = c => c.dance_rating >= board.dance_rating && c.finished.includes(board.quest.qid);
function topAnswer(top, c, time) {
    const players = Array.from(characters.values()).filter(entered).map(p => ({ name: p.name, sex: p.sex, level: p.level, win_scores: p.dance_rating, cid: p.cid, uid: p.uid }))
        .concat(board.bots.map((b, i) => Object.assign({ cid: -1 - i, uid: -1 - i }, b)))
        .sort((x, y) => y.win_scores - x.win_scores)
        .map((p, i) => Object.assign({ rank: i + 1, avatar: '' }, p));
    const group = Math.floor(Math.max(0, players.findIndex(p => p.cid === c.cid)) / 10) * 10;
    return { players: top === 'group' ? players.slice(group, group + 10) : players.slice(0, 100),
        requirements: entered(c) ? null : { dance_rating: board.dance_rating, quests_ids: [board.quest] },
        rewards: top === 'group' ? board.group_rewards : board.global_rewards, time, update_ts: now() };
}
// The reward of the tier whose table section lists the player: the first rank at or below its own, or the highest points it reaches.
function seasonTier(top, c, byPoints) {
    const me = top.players.find(p => p.cid === c.cid);
    const tier = me && top.rewards.find(r => byPoints ? r.min_points <= me.win_scores : r.rank >= me.rank);
    return tier && tier.reward;
}
function endSeason() {
    const end = Math.min(seasonEnd, now());
    characters.forEach(c => { if (entered(c)) c.season_result = { global: topAnswer('global', c, end), group: topAnswer('group', c, end) }; });
    seasonEnd = now() + board.season_days * 86400;
}
setInterval(() => { if (now() >= seasonEnd) endSeason(); }, 1000);

// ---- the API -------------------------------------------------------------------------------
class Refusal extends Error { constructor(code, message) { super(message); this.code = code; } }
const refuse = (code, message) => { throw new Refusal(code, message); };
const indexed = (f, name) => Object.keys(f).filter(k => k.startsWith(name + '[')).sort((a, b) => parseInt(a.slice(name.length + 1)) - parseInt(b.slice(name.length + 1))).map(k => f[k]);
const bracketed = (f, name) => Object.keys(f).filter(k => k.startsWith(name + '[')).map(k => [k.slice(name.length + 1, -1), f[k]]);
const compareVersions = (a, b) => { const x = a.split('.').map(Number), y = b.split('.').map(Number); for (let i = 0; i < 3; i++) if ((x[i] || 0) !== (y[i] || 0)) return (x[i] || 0) - (y[i] || 0); return 0; };

const open = {
    'auth/version': f => {
        const ver = f.ver || '0.0.0';
        return { ok: compareVersions(ver, MIN_VERSION) >= 0, new_available: compareVersions(ver, LATEST_VERSION) < 0 };
    },
    'auth/get_token/': () => {
        const account = { publicId: nextId++, token: crypto.randomBytes(16).toString('hex'), sessionId: null, cid: null };
        accounts.set(String(account.publicId), account);
        return { publicId: account.publicId, token: account.token };
    },
    'auth/get_session/': f => {
        const account = accounts.get(String(f.publicId));
        if (!account) refuse(404, 'no such account');
        const sign = crypto.createHmac('sha1', account.token).update('POST get_session ' + f.publicId).digest('hex');
        if (sign !== String(f.sign).toLowerCase()) refuse(403, 'wrong signature');
        account.sessionId = crypto.randomBytes(12).toString('hex');
        return { sessionId: account.sessionId };
    }
};

const api = {
    'api/items/get_definitions': f => JSON.stringify(items[f.type] || []),
    'api/npc/get_definition': () => world.npcs,
    'api/init/gifts': () => JSON.stringify(world.gifts),
    'api/init/interactions': () => ({ definitions: JSON.stringify(world.interactions), sets: world.interaction_sets }),
    'api/items/limits': () => items.limits,
    'api/dance/get_definitions': () => ({ actions: JSON.stringify(world.dance.actions), accuracy: JSON.stringify(world.dance.accuracy), multi: JSON.stringify(world.dance.multi) }),
    'api/tutor/get': () => world.tutorial,

    'api/character/my': (f, a) => (a.cid === null ? null : myState(characters.get(a.cid))),
    'api/character/presets': () => world.presets,
    'api/character/create': (f, a) => myState(a.cid === null ? createCharacter(a, Number(f.sex), f.preset) : characters.get(a.cid)),
    'api/character/name': (f, a, c) => {
        if (!f.name || !f.name.trim()) refuse(400, 'empty name');
        // The name given at creation is not a rename: only a named character's change uses the one rename up.
        if (c.name) c.is_name_changed = 1;
        c.name = f.name.trim();
        return { ok: true };
    },
    'api/character/get': f => indexed(f, 'cids').map(Number).filter(id => characters.has(id)).map(id => publicState(characters.get(id))),
    'api/character/get_inventory': (f, a, c) => ({ subjects: tickets(c.inventory.subject), body: tickets(c.inventory.bodyPart), objects: tickets(c.inventory.object) }),
    'api/character/get_objects': (f, a, c) => {
        const home = location('home', c.cid);
        const byType = {};
        home.objects.forEach(o => { const d = findDefinition('object', o.item_id); byType[d.interior_type] = (byType[d.interior_type] || 0) + 1; });
        return { objects: Object.keys(c.inventory.object).map(id => ({ oid: id, amount: Object.values(c.inventory.object[id]).reduce((x, y) => x + y, 0) })),
            objects_type: Object.keys(byType).map(t => ({ type: t, count: byType[t] })) };
    },
    'api/character/get_profile': (f, a, c) => {
        const p = f.cid !== undefined ? characters.get(Number(f.cid)) : c;
        if (!p) refuse(404, 'no such character');
        return { cid: p.cid, name: p.name, is_name_set: p.is_name_changed === 1, level: p.level, stats: { charisma: p.charisma } };
    },
    'api/character/dress': (f, a, c) => {
        const wear = bracketed(f, 'sids').map(([id, pattern]) => ({ item_id: id, pattern_id: pattern }));
        wear.forEach(w => { if (!owned(c, 'subject', w.item_id, w.pattern_id)) refuse(400, 'item not owned: ' + w.item_id); });
        c.wear = wear;
        emitToLocation(resolveLocation(c, c.location.type, c.location.instance_id), 'event:character:lookup:update', publicState(c), c.cid);
        return { ok: true };
    },
    'api/character/set_body': (f, a, c) => {
        const body = bracketed(f, 'sids').map(([id, pattern]) => ({ item_id: id, pattern_id: pattern }));
        body.forEach(b => { if (!owned(c, 'bodyPart', b.item_id, b.pattern_id)) refuse(400, 'item not owned: ' + b.item_id); });
        c.body = body;
        emitToLocation(resolveLocation(c, c.location.type, c.location.instance_id), 'event:character:lookup:update', publicState(c), c.cid);
        return { ok: true };
    },
    // The picture is the form's "file" part: kept for the character and served back at the address its state gives.
    'api/character/set_avatar': (f, a, c, raw) => {
        const text = raw.toString('latin1');
        const start = multipartStart(text, 'file');
        if (start < 0) refuse(400, 'no picture');
        avatars.set(c.cid, raw.subarray(start, text.indexOf('\r\n--', start)));
        c.avatar = 'http://static.local:8081/avatars/' + c.cid + '.png';
        // Whoever holds the old picture fetches the new one.
        sockets.forEach((_, cid) => emit(cid, 'event:character:avatar:update', { cid: c.cid, avatar: c.avatar }));
        return { ok: true };
    },
    'api/character/buy_soft_money': (f, a, c) => {
        const price = Math.ceil(Number(f.amount) / SOFT_PER_HARD);
        if (f.buy !== '1') return { amount: price };
        if (!charge(c, 0, price)) refuse(402, 'not enough hard currency');
        c.soft += Number(f.amount);
        emit(c.cid, 'event:character:currency:update', { cid: c.cid, uid: c.uid, currency: money(c) });
        return { ok: true };
    },
    'api/character/buy_item': (f, a, c) => {
        const wanted = [];
        for (let i = 0; f['items[' + i + '][id]'] !== undefined; i++) wanted.push({ id: f['items[' + i + '][id]'], type: f['items[' + i + '][type]'], pattern: f['items[' + i + '][patternId]'] });
        const defs = wanted.map(w => findDefinition(w.type, w.id) || refuse(404, 'no such item: ' + w.id));
        const price = defs.reduce((sum, d) => sum + d.price, 0);
        if (c.recycles < price) refuse(402, 'not enough recycles');
        c.recycles -= price;
        emit(c.cid, 'event:character:currency:update', { cid: c.cid, uid: c.uid, currency: money(c) });
        wanted.forEach(w => {
            addItem(c, w.type, w.id, w.pattern, 1);
            emit(c.cid, 'event:character:item:add', { item: { type: w.type, item_id: w.id, pattern_id: w.pattern, amount: 1 } });
        });
        return { ok: true };
    },
    'api/character/collection_reward': (f, a, c) => {
        const col = items.collection.find(x => x.collection_id === f.collectionId) || refuse(404, 'no such collection');
        if (!isCollected(c, col)) refuse(400, 'collection not complete');
        if (c.collections[col.collection_id]) refuse(400, 'reward already taken');
        c.collections[col.collection_id] = true;
        reward(c, col.rewards);
        return { ok: true };
    },

    'api/location/multiplayer/visit': (f, a, c) => {
        const loc = resolveLocation(c, f.locType, Number(f.locId));
        // Going anywhere but the event's place leaves the event, as the client's question before it warns.
        const ev = events.find(e => e.id === c.event_id);
        if (ev && (ev.loc_type !== loc.type || ev.loc_id !== loc.id)) leaveEvent(c, ev);
        moveTo(c, loc);
        // Going to a place or home is seen here, as the client reports no such action: stages 25 and 52.
        questAction(c, 25, loc.type);
        if (loc.type === 'home' && loc.id === c.cid) questAction(c, 52, '');
        return locationAnswer(loc);
    },
    'api/location/multiplayer/get_location': (f, a, c) => {
        const loc = resolveLocation(c, f.locType, Number(f.locId));
        if (loc.type === c.location.type && loc.id === c.location.instance_id) moveTo(c, loc);
        return locationAnswer(loc);
    },
    'api/location/multiplayer/move': (f, a, c) => {
        const loc = resolveLocation(c, c.location.type, c.location.instance_id);
        const coords = { x: Number(f['coords[x]']), y: Number(f['coords[y]']) };
        loc.players.set(c.cid, coords);
        emitToLocation(loc, 'event:location:character:move', { cid: c.cid, coords }, c.cid);
        return { ok: true };
    },
    'api/location/multiplayer/lobby': f => {
        const type = f.locType;
        const loc = location(type, publicInstance(type));
        return [{ locId: loc.id, locType: type, players: Array.from(loc.players.keys()), maxPlayers: 20, locName: type, locUpdateTs: now(), event: null, lobbyType: 'public' }];
    },
    'api/object/set': (f, a, c) => {
        const def = findDefinition('object', f.id) || refuse(404, 'no such object');
        const home = location('home', c.cid);
        const placed = home.objects.filter(o => o.item_id === f.id && o.pattern_id === f.patternId).length;
        if (owned(c, 'object', f.id, f.patternId) <= placed) refuse(400, 'no free ' + def.item_id);
        const obj = { id: nextId++, item_id: f.id, x: Number(f['coords[x]']), y: Number(f['coords[y]']), rotation: Number(f.rotation), pattern_id: f.patternId };
        home.objects.push(obj);
        emitToLocation(home, 'event:item:place', { item: obj });
        if (!home.players.has(c.cid)) emit(c.cid, 'event:item:place', { item: obj });
        return { ok: true };
    },
    'api/object/move': (f, a, c) => {
        const obj = location('home', c.cid).objects.find(o => o.id === Number(f.id)) || refuse(404, 'no such placed object');
        Object.assign(obj, { x: Number(f['coords[x]']), y: Number(f['coords[y]']), rotation: Number(f.rotation) });
        return { ok: true };
    },
    'api/object/remove': (f, a, c) => {
        const home = location('home', c.cid);
        const index = home.objects.findIndex(o => o.id === Number(f.id));
        if (index < 0) refuse(404, 'no such placed object');
        home.objects.splice(index, 1);
        return { ok: true };
    },
    'api/object/set_wall': (f, a, c) => {
        if (!owned(c, 'object', f.itemId, f.patternId)) refuse(400, 'wall not owned');
        location('home', c.cid).wall = { item_id: f.itemId, pattern_id: f.patternId };
        emit(c.cid, 'event:wall:item:place', { item_id: f.itemId, pattern_id: f.patternId });
        return { ok: true };
    },
    'api/object/set_floor': (f, a, c) => {
        if (!owned(c, 'object', f.itemId, f.patternId)) refuse(400, 'floor not owned');
        location('home', c.cid).floor = { item_id: f.itemId, pattern_id: f.patternId };
        emit(c.cid, 'event:floor:item:place', { item_id: f.itemId, pattern_id: f.patternId });
        return { ok: true };
    },

    'api/office/all_info': (f, a, c) => world.departments.map(d => departmentAnswer(c, d)),
    'api/office/start': (f, a, c) => {
        const { dep, o } = office(c, f.dep) || refuse(404, 'no such department');
        const slot = o.slots[Number(f.slot)] || refuse(404, 'no such slot');
        if (slot.status !== 1) refuse(400, 'task already started');
        Object.assign(slot, { status: 2, started: now() });
        tasksUpdate(c, dep, o);
        return { ok: true };
    },
    'api/office/boost': (f, a, c) => {
        const { dep, o } = office(c, f.dep) || refuse(404, 'no such department');
        const slot = o.slots[Number(f.slot)] || refuse(404, 'no such slot');
        if (slot.status !== 2) refuse(400, 'task not in progress');
        if (!charge(c, 0, 1)) refuse(402, 'not enough hard currency');
        slot.status = 3;
        tasksUpdate(c, dep, o);
        return { ok: true };
    },
    'api/office/collect': (f, a, c) => {
        const { dep, o } = office(c, f.dep) || refuse(404, 'no such department');
        const slot = o.slots[Number(f.slot)] || refuse(404, 'no such slot');
        if (slot.status !== 3) refuse(400, 'task not finished');
        Object.assign(slot, { status: 1, started: 0 });
        reward(c, dep.tasks[Number(f.slot)].reward);
        // The department grows by the task's experience; a level reached pays the department's reward.
        o.exp += dep.tasks[Number(f.slot)].department_exp;
        if (o.exp >= o.level * 100 && o.level < dep.max_level) {
            o.exp -= o.level * 100;
            o.level++;
            reward(c, dep.reward);
            emit(c.cid, 'event:office:department:reward:update', { dep: dep.dep_id, reward: dep.reward, next_reward: dep.reward });
        }
        emit(c.cid, 'event:office:department:exp:update', { new_lvl_exp: o.level * 100, exp: o.exp, level: o.level, reputation_bonus: 0, cid: c.cid, dep: dep.dep_id });
        // The client marks its task done when this answer arrives; the slot's idle state reaches it after that, so the card
        // offers the task again.
        setTimeout(() => tasksUpdate(c, dep, o), 300);
        return { ok: true };
    },

    'ajax/send_message': (f, a, c) => {
        const target = characters.get(Number(f.rcid)) || refuse(404, 'no such character');
        const message = { message_id: nextId++, sender_id: c.cid, rcid: target.cid, text: f.text, time: now(), read: false };
        privateChats.push(message);
        emit(target.cid, 'event:message:private:send', chatMessage(message));
        return { ok: true };
    },
    'ajax/read_messages': (f, a, c) => {
        privateChats.filter(m => m.rcid === c.cid && m.sender_id === Number(f.rcid)).forEach(m => { m.read = true; });
        // The client reports messages read from an event's guests only (stage type 48).
        questAction(c, 48, f.rcid);
        return { ok: true };
    },
    'ajax/get_user_messages': (f, a, c) => conversation(c.cid, Number(f.rcid)).map(chatMessage),
    'ajax/delete_message': (f, a, c) => {
        const ids = indexed(f, 'messageIds').map(Number);
        remove(privateChats, m => ids.includes(m.message_id) && (m.sender_id === c.cid || m.rcid === c.cid));
        return { ok: true };
    },
    'ajax/get_chats': (f, a, c) => {
        const last = new Map();
        privateChats.filter(m => m.sender_id === c.cid || m.rcid === c.cid).forEach(m => last.set(m.sender_id === c.cid ? m.rcid : m.sender_id, m));
        return Array.from(last.values()).map(chatMessage);
    },
    'ajax/delete_chat': (f, a, c) => { remove(privateChats, m => conversation(c.cid, Number(f.rcid)).includes(m)); return { ok: true }; },
    'location_chat/send': (f, a, c) => {
        const loc = resolveLocation(c, c.location.type, c.location.instance_id);
        loc.chat = loc.chat || [];
        const message = { message_id: nextId++, sender_id: c.cid, text: f.text, time: now() };
        loc.chat.push(message);
        emitToLocation(loc, 'chat:location:message', chatMessage(message));
        return { ok: true };
    },
    'location_chat/list': (f, a, c) => (resolveLocation(c, c.location.type, c.location.instance_id).chat || []).map(chatMessage),
    'global_chat/send': (f, a, c) => {
        const message = { message_id: nextId++, sender_id: c.cid, text: f.text, time: now() };
        globalChat.push(message);
        sockets.forEach((_, cid) => emit(cid, 'chat:global:message', chatMessage(message)));
        return { ok: true };
    },
    'global_chat/list': () => globalChat.map(chatMessage),

    'api/events/list': () => events.filter(e => e.is_active).map(eventAnswer),
    'api/events/price': () => world.event_pricing,
    'api/events/participants': f => {
        const ev = events.find(e => e.id === Number(f.id)) || refuse(404, 'no such event');
        return ev.participants.map(p => ({ join_ts: p.join_ts, rating: 0, character: characterInfo(characters.get(p.cid)) }));
    },
    'api/events/create': (f, a, c) => {
        if (!f.title || !f.title.trim()) refuse(400, 'empty title');
        if (c.event_id !== null) refuse(400, 'already in an event');
        const { soft, hard } = eventPrice(c, f);
        if (!charge(c, soft, hard)) refuse(402, 'not enough money');
        // The duration comes in minutes, as the pricing table lists them.
        const ev = { id: nextId++, owner_id: c.cid, owner_name: c.name, title: f.title, members_type: f.members_type, type: f.type, duration: Number(f.duration),
            is_active: true, created_ts: now(), updated_ts: now(), end_ts: now() + Math.round(Number(f.duration) * 60), level_limit: Number(f.level_limit), stats: { charisma: 0 },
            loc_type: f.loc_type, loc_id: nextId++, players: 1, max_players: Number(f.seats), locationName: f.loc_type, boosted: f.boosted === '1',
            visibility: f.visibility, join_price: Math.ceil(soft / 2), start_count: 2, create_price: soft, participants: [{ cid: c.cid, join_ts: now() }] };
        events.push(ev);
        c.event_id = ev.id;
        // The owner is put in the event's place, where its client shows it next; the players there hear it enter.
        moveTo(c, location(ev.loc_type, ev.loc_id));
        // The owner's client counts the owner in itself when it hears of its new event; the others are told of the owner.
        sockets.forEach((_, cid) => emit(cid, 'event:event:create', Object.assign(eventAnswer(ev), cid === c.cid ? { players: 0 } : {})));
        return { ok: true };
    },
    'api/events/join': (f, a, c) => {
        const ev = events.find(e => e.id === Number(f.id) && e.is_active) || refuse(404, 'no such event');
        if (ev.participants.length >= ev.max_players) refuse(400, 'event is full');
        if (c.event_id !== ev.id) {
            if (!charge(c, ev.join_price, 0)) refuse(402, 'not enough soft currency');
            ev.participants.push({ cid: c.cid, join_ts: now() });
            c.event_id = ev.id;
        }
        moveTo(c, location(ev.loc_type, ev.loc_id));
        // Every client counts the players of each event it lists.
        sockets.forEach((_, cid) => emit(cid, 'event:event:join', { eventId: ev.id, character: characterInfo(c) }));
        return { ok: true };
    },
    'api/events/leave': (f, a, c) => {
        leaveEvent(c, events.find(e => e.id === c.event_id) || refuse(400, 'not in an event'));
        // The client shows the home next.
        moveTo(c, location('home', c.cid));
        return { ok: true };
    },

    // The gifts tab lists the bundles the player holds, to be opened.
    'api/store/get': (f, a, c) => Object.assign({}, world.store, { gifts: Object.keys(c.bundles).filter(id => c.bundles[id] > 0)
        .map(id => Object.assign({}, world.store.gifts.find(g => g.bundleId === id), { bundleId: id, amount: c.bundles[id] })) }),
    'api/store/buy_bundle': (f, a, c) => {
        const item = world.store.bundles.concat(world.store.money).find(s => s.pid === f.pid) || refuse(404, 'no such product');
        if (item.money_type === 'real') refuse(400, 'real-money products are bought through the store');
        const paid = item.money_type === 'soft_currency' ? charge(c, item.price, 0) : charge(c, 0, item.price);
        if (!paid) refuse(402, 'not enough money');
        giveBundle(c, item.pid, item.amount);
        return { ok: true };
    },
    'api/bundles/open': (f, a, c) => {
        if (!(c.bundles[f.bundleId] > 0)) refuse(400, 'no such bundle to open');
        c.bundles[f.bundleId]--;
        // Each item reaches the inventory as a bought one does, but one the player already holds at
        // its max_count is a duplicate and turns into its price in recyclate; then the opening shows them all.
        const added = [], converted = [];
        (world.bundle_contents[f.bundleId] || []).map(it => Object.assign({ amount: 1 }, it)).forEach(it => {
            const definition = findDefinition(it.type, it.item_id);
            if (owned(c, it.type, it.item_id, it.pattern_id) >= definition.max_count) {
                converted.push({ item: it, converted: definition.price });
                return;
            }
            added.push(it);
            addItem(c, it.type, it.item_id, it.pattern_id, 1);
            emit(c.cid, 'event:character:item:add', { item: { type: it.type, item_id: it.item_id, pattern_id: it.pattern_id, amount: 1 } });
        });
        if (converted.length) {
            c.recycles += converted.reduce((sum, d) => sum + d.converted, 0);
            emit(c.cid, 'event:character:currency:update', { cid: c.cid, uid: c.uid, currency: money(c) });
        }
        emit(c.cid, 'event:character:bundle:open', { bundle_opened: f.bundleId, items: added, converted, bundles: Object.keys(c.bundles).map(id => ({ bundleId: id, amount: c.bundles[id] })), actions: [] });
        return { ok: true };
    },
    'api/payments/submit': (f, a, c) => {
        // Only the billing stand-in's test-set payment produces a receipt; anything else stays unpaid.
        let purchase = '';
        try { purchase = String(JSON.parse(f.payload).json); } catch (e) { return { ok: false }; }
        const [pid, transaction] = purchase.split(':');
        if (f.store !== 'StandInStore' || transaction !== f.transaction_id) return { ok: false };
        const item = world.store.money.find(s => s.pid === pid && s.money_type === 'real') || refuse(404, 'no such product');
        c.paid = c.paid || new Set();
        if (c.paid.has(transaction)) refuse(0, 'duplicate receipt');
        c.paid.add(transaction);
        c.hard += item.amount;
        emit(c.cid, 'event:character:currency:update', { cid: c.cid, uid: c.uid, currency: money(c) });
        return { ok: true };
    },
    'api/gifts/get_cooldowns': (f, a, c) => c.cooldowns,
    'api/gifts/send_free_gift': (f, a, c) => {
        const gift = world.gifts.Free.find(g => g.gift_id === f.gift_id) || refuse(404, 'no such gift');
        const target = characters.get(Number(f.target_id)) || refuse(404, 'no such character');
        if ((c.cooldowns[gift.gift_id] || 0) > now()) refuse(400, 'gift is cooling down');
        c.cooldowns[gift.gift_id] = now() + gift.cooldown;
        emit(c.cid, 'event:gift:cooldown:updated', { gift_id: gift.gift_id, cooldown: c.cooldowns[gift.gift_id] });
        sendGift(c, target, gift, 'event:gift:free:received');
        return { ok: true };
    },
    'api/gifts/send_paid_gift': (f, a, c) => {
        const gift = world.gifts.Paid.find(g => g.gift_id === f.gift_id) || refuse(404, 'no such gift');
        const target = characters.get(Number(f.target_id)) || refuse(404, 'no such character');
        if (!charge(c, gift.price.soft_currency, gift.price.hard_currency)) refuse(402, 'not enough money');
        sendGift(c, target, gift, 'event:gift:paid:received');
        return { ok: true };
    },

    'api/quests/get': (f, a, c) => ({ quests: c.quests.map(questAnswer), finished: c.finished }),
    'api/quests/info': f => indexed(f, 'qids').map(qid => world.quests.find(q => q.def.qid === qid)).filter(q => q).map(q => ({ qid: q.def.qid, title: q.def.title, icon: q.def.icon_name })),
    'api/quests/get_dialogs_definition': () => JSON.stringify(world.dialogs),
    'api/quests/get_quest_status': (f, a, c) => {
        const q = c.quests.find(x => x.id === Number(f.id)) || refuse(404, 'no such quest');
        if (q.status === 'active' && q.def.duration && now() >= q.started_ts + q.def.duration) q.status = 'failed';
        emit(c.cid, 'event:quest:status:update', { id: q.id, status: q.status });
        return { ok: true };
    },
    'api/quests/get_stage_status': (f, a, c) => {
        const q = c.quests.find(x => x.id === Number(f.id)) || refuse(404, 'no such quest');
        const s = q.stages.find(x => x.def.sid === f.stageId) || refuse(404, 'no such stage');
        emit(c.cid, 'event:stage:state:update', { id: q.id, skip_price: s.skip_price, count: s.amount, stageId: s.def.sid, status: s.status });
        return { ok: true };
    },
    'api/quests/click': (f, a, c) => {
        questAction(c, Number(f.actionType), f.value);
        return { ok: true };
    },
    'api/quests/skip_stage': (f, a, c) => {
        const q = c.quests.find(x => x.id === Number(f.id)) || refuse(404, 'no such quest');
        const s = q.stages.find(x => x.def.sid === f.stageId && x.status === 'active') || refuse(404, 'no such active stage');
        if (!s.def.is_skipable) refuse(400, 'stage cannot be skipped');
        if (!charge(c, 0, s.skip_price)) refuse(402, 'not enough hard currency');
        advanceStage(c, q, s, s.def.count);
        return { ok: true };
    },
    'api/quests/done': (f, a, c) => {
        const q = c.quests.find(x => x.id === Number(f.id)) || refuse(404, 'no such quest');
        if (q.status !== 'success') refuse(400, 'quest is not finished');
        reward(c, q.def.rewards);
        remove(c.quests, x => x === q);
        c.finished.push(q.def.qid);
        emit(c.cid, 'event:quest:removed', { id: q.id });
        return { ok: true };
    },

    'api/top/get': (f, a, c) => c.season_result ? c.season_result[f.top === 'group' ? 'group' : 'global'] : topAnswer(f.top, c, seasonEnd),
    'api/top/get_reward': (f, a, c) => {
        const result = c.season_result || refuse(400, 'no season reward to take');
        delete c.season_result;
        reward(c, seasonTier(result.global, c, false));
        reward(c, seasonTier(result.group, c, true));
        return { ok: true };
    },
    // For tests: ends the season now, as its time running out does.
    'api/top/end_season': () => { endSeason(); return { ok: true }; },

    'api/interactions/single': (f, a, c) => {
        payInteraction(c, f.id);
        const loc = resolveLocation(c, c.location.type, c.location.instance_id);
        emitToLocation(loc, 'event:interaction:single:create', { id: nextId++, sender_id: c.cid, target_id: c.cid, interaction_id: f.id });
        return { ok: true };
    },
    'api/interactions/pair': (f, a, c) => {
        payInteraction(c, f.id);
        const loc = resolveLocation(c, c.location.type, c.location.instance_id);
        emitToLocation(loc, 'event:interaction:pair:create', { id: nextId++, sender_id: c.cid, target_id: Number(f.cid), interaction_id: f.id });
        return { ok: true };
    },
    'api/interactions/pair_request': (f, a, c) => {
        // A priced interaction is paid when it is accepted; one the asker can't pay is refused at once.
        if (c.soft < interactionPrice(f.id)) refuse(402, 'not enough soft currency');
        const request = { id: nextId++, sender_id: c.cid, target_id: Number(f.cid), interaction_id: f.id };
        requests.set(request.id, request);
        // Both sides hear it: the sender's client shows its waiting notice, the target's asks to accept.
        [c.cid, request.target_id].forEach(cid => emit(cid, 'event:interaction:request:create', request));
        return { request_id: request.id };
    },
    'api/interactions/cancel': (f, a, c) => {
        // The cancel names no request: the sender's latest one still waiting is taken back.
        const request = Array.from(requests.values()).reverse().find(r => r.sender_id === c.cid);
        if (request) {
            requests.delete(request.id);
            emit(request.target_id, 'event:interaction:request:cancel', request);
        }
        return { ok: true };
    },
    'api/interactions/reply': (f, a, c) => {
        const request = requests.get(Number(f.request_id)) || refuse(404, 'no such request');
        // An accepted one is paid by the one who asked.
        if (f.reply === '1' && !charge(characters.get(request.sender_id), interactionPrice(request.interaction_id), 0)) refuse(402, 'the asker can no longer pay');
        requests.delete(request.id);
        emit(request.sender_id, f.reply === '1' ? 'event:interaction:request:accept' : 'event:interaction:request:reject', request);
        emit(c.cid, 'event:interaction:request:deleted', request);
        // An accepted request becomes the pair interaction everyone in the place sees.
        if (f.reply === '1') emitToLocation(resolveLocation(c, c.location.type, c.location.instance_id), 'event:interaction:pair:create', request);
        return { ok: true };
    },
    'api/interactions/done': () => ({ ok: true }),

    'api/dance/dance_request': (f, a, c) => {
        c.dance = { round: 1, total: 0 };
        emit(c.cid, 'event:dance:request:accept', { character: { sex: c.sex, level: c.level, name: c.name, body_items: c.body, wear_items: c.wear }, bot: world.dance.bot, difficulty_mp: 1 });
        emitRound(c);
        return { ok: true };
    },
    'api/dance/round_finish': (f, a, c) => {
        if (!c.dance) refuse(400, 'no dance battle');
        let result;
        try { result = JSON.parse(f.result); } catch (e) { refuse(400, 'bad result'); }
        c.dance.total += Number(result.total) || 0;
        if (c.dance.round < world.dance.rounds) {
            c.dance.round++;
            emitRound(c);
            return { ok: true };
        }
        const win = c.dance.total > world.dance.rounds * botScore();
        const outcome = win ? 'win' : 'lose';
        c.dance_count++;
        emit(c.cid, 'event:round:result', { round: c.dance.round, result: c.dance.total, win_type: outcome });
        emit(c.cid, 'event:dance:battle:reward', world.dance.reward[outcome]);
        reward(c, world.dance.reward[outcome]);
        if (world.dance.rating[outcome]) {
            c.dance_rating = Math.max(0, c.dance_rating + world.dance.rating[outcome]);
            emit(c.cid, 'event:dance:rating:update', { dance_rating: c.dance_rating });
        }
        c.dance = null;
        return { ok: true };
    },
    'api/dance/test': f => scoreDanceTest(JSON.parse(f.timeline), JSON.parse(f.user_actions), Number(f.difficulty_mp)),
    'api/dance/reset': (f, a, c) => {
        c.dance = null;
        c.dance_rating = Math.max(0, c.dance_rating + world.dance.rating.dropped);
        return { type: c.location.type, instance_id: c.location.instance_id, rating: world.dance.rating.dropped };
    }
};

// An event ends when its time is up: everyone hears it, and its participants get the end's reward.
setInterval(() => events.filter(e => e.is_active && e.end_ts <= now()).forEach(ev => {
    ev.is_active = false;
    sockets.forEach((_, cid) => emit(cid, 'event:event:end', { eventId: ev.id, end_ts: ev.end_ts, uid: 0, cid: ev.owner_id }));
    ev.participants.map(p => characters.get(p.cid)).forEach(c => {
        c.event_id = null;
        // Those still in its place are sent home.
        if (c.location.type === ev.loc_type && c.location.instance_id === ev.loc_id) {
            moveTo(c, location('home', c.cid));
            emit(c.cid, 'event:location:character:kicked', { type: 'home', instance_id: c.cid, cid: c.cid });
        }
        emit(c.cid, 'event:character:event:reward', world.event_reward);
        reward(c, world.event_reward);
    });
}), 1000);
// An event's price from the pricing table, as the client's create window works it out: the type's coins times
// the member type's, duration's, required level's, place's and creator's level's multipliers and the seats, up
// to a multiple of 50; bucks for a boost and for VIP seats.
function eventPrice(c, f) {
    const table = world.event_pricing, type = table.event_types.find(t => t.type === f.type) || refuse(404, 'no such event type');
    const multiplier = (list, match) => (list.find(match) || { multiplier: 1 }).multiplier;
    const required = Number(f.level_limit);
    const levelMultiplier = Math.round((Math.atan((c.level - required) / c.level + required + 2) - 0.5) * 1000) / 1000;
    const ownLevelMultiplier = Math.round((Math.fround(c.level / 3) + 1.8 - Math.atan(c.level + 0.1)) * 100) / 100;
    const soft = Math.round(type.soft_price * multiplier(table.member_types, m => m.type === f.members_type) * multiplier(type.time_price, t => t.duration === Number(f.duration))
        * levelMultiplier * multiplier(type.loc_multiplier, l => l.type === f.loc_type) * ownLevelMultiplier * Number(f.seats));
    return { soft: Math.ceil(soft / 50) * 50, hard: (f.boosted === '1' ? table.boosted : 0) + (f.visibility === 'vip' ? type.vip * Number(f.seats) : 0) };
}
function interactionPrice(id) { return (world.interactions.find(i => i.iid === id) || {}).price || 0; }
function payInteraction(c, id) { if (!charge(c, interactionPrice(id), 0)) refuse(402, 'not enough soft currency'); }
function leaveEvent(c, ev) {
    sockets.forEach((_, cid) => emit(cid, 'event:event:leave', { eventId: ev.id, end_ts: ev.end_ts, uid: c.uid, cid: c.cid }));
    remove(ev.participants, p => p.cid === c.cid);
    c.event_id = null;
}
function eventAnswer(e) {
    const copy = Object.assign({}, e, { players: e.participants.length });
    delete copy.participants;
    return copy;
}
function chatMessage(m) { return { message_id: m.message_id, sender_id: m.sender_id, text: m.text, time: m.time, character: characterInfo(characters.get(m.sender_id)) }; }
function conversation(me, other) { return privateChats.filter(m => (m.sender_id === me && m.rcid === other) || (m.sender_id === other && m.rcid === me)); }
function remove(list, predicate) { for (let i = list.length - 1; i >= 0; i--) if (predicate(list[i])) list.splice(i, 1); }
function giveBundle(c, bundleId, amount) {
    c.bundles[bundleId] = (c.bundles[bundleId] || 0) + amount;
    emit(c.cid, 'event:character:bundle:add', { bundleId, amount });
}
function sendGift(c, target, gift, event) {
    emit(target.cid, event, { gift_id: gift.gift_id, sender_name: c.name, sender_id: c.cid });
    giveBundle(target, gift.content.bundle_id, gift.content.amount);
}

// ---- static files --------------------------------------------------------------------------
function bundleNames() {
    const names = new Set(['collections', 'interaction_menu', 'sounds/music', 'sounds/ambient', 'sounds/dancemusic', 'sounds/dancesounds']);
    ['subject', 'bodyPart', 'object'].forEach(t => items[t].forEach(d => { names.add(d.composite_bundle); names.add(d.preview_bundle); }));
    world.editor_objects.forEach(d => names.add(d.composite_bundle));
    return Array.from(names);
}
// A bundle holds no art: it is a JSON object from asset names to the text of its text assets or
// an audio clip's length (null for sprites), as the engine stand-in reads it.
function bundleContents(name) {
    const contents = {};
    ['subject', 'bodyPart'].forEach(t => items[t].filter(d => d.composite_bundle === name).forEach(d => {
        contents['patterns.json'] = JSON.stringify(d.patterns.map(p => ({ pattern_id: p.pattern_id, orientations: ['nw', 'sw'].map(o => {
            const src = d.item_id + '_' + p.pattern_id + '_' + o;
            contents[src] = null;
            return { name: o, slots: [{ slot: d.placeholder, placeholder: d.placeholder, src }], toggle: [] };
        }) })));
    }));
    items.object.concat(world.editor_objects).filter(d => d.composite_bundle === name).forEach(d => {
        contents['patterns.json'] = JSON.stringify(d.patterns.map(p => ({ pattern_id: p.pattern_id, rotations: ['regular', 'rotated', 'corner'].map(r => {
            const layer = { name: d.item_id + '_' + p.pattern_id + '_' + r, offset_x: 0, offset_y: 0, offset_z: 0 };
            contents[layer.name] = null;
            return { name: r, layers: d.obstacle_type === 'floor' || d.obstacle_type === 'wall' ? { floor: layer } : { IsometricIntact: layer } };
        }) })));
    });
    // The dance music holds each sample's clip and its tail, with their lengths in seconds.
    if (name === 'sounds/dancemusic') world.dance.timeline.forEach(s => { contents[s.sample_id + '.ogg'] = String(s.length / 1000); contents[s.tail_id + '.ogg'] = '1'; });
    ['subject', 'bodyPart', 'object'].forEach(t => items[t].filter(d => d.preview_bundle === name).forEach(d => d.patterns.forEach(p => { contents['preview_' + p.pattern_id + '.png'] = null; })));
    return contents;
}
function checksum() {
    return { entries: bundleNames().map(name => ({ name, crc32: 0, Hash128: crypto.createHash('md5').update(name).digest('hex') })) };
}

// ---- HTTP ----------------------------------------------------------------------------------
function send(res, status, body, type) {
    res.writeHead(status, { 'Content-Type': type || 'application/json' });
    res.end(typeof body === 'string' || Buffer.isBuffer(body) ? body : JSON.stringify(body));
}

// Calls the start-up (and the dance test scene) makes before the player has a character.
const beforeCharacter = new Set(['api/character/my', 'api/character/presets', 'api/character/create', 'api/items/get_definitions', 'api/npc/get_definition',
    'api/init/gifts', 'api/init/interactions', 'api/items/limits', 'api/dance/get_definitions', 'api/tutor/get', 'api/dance/test']);

function handle(req, res, raw) {
    const body = raw.toString('utf8');
    const url = new URL(req.url, 'http://localhost');
    const route = url.pathname.replace(/^\/+/, '');
    if (req.method === 'GET') {
        if (route === 'checksum.json') return send(res, 200, checksum());
        if (bundleNames().includes(route)) return send(res, 200, bundleContents(route), 'application/octet-stream');
        // The location editor's files: the object definitions with its respawn marker, and a location's layout as it loads one.
        if (route === 'editor/objects.json') return send(res, 200, items.object.concat(world.editor_objects));
        const layout = /^editor\/layouts\/(\w+)\.json$/.exec(route);
        if (layout && world.locations[layout[1]]) return send(res, 200, locationAnswer(location(layout[1], publicInstance(layout[1]))));
        const avatar = /^avatars\/(\d+)\.png$/.exec(route);
        if (avatar && avatars.has(Number(avatar[1]))) return send(res, 200, avatars.get(Number(avatar[1])), 'image/png');
        return send(res, 404, { error: 'not found' });
    }
    const form = (req.headers['content-type'] || '').startsWith('application/x-www-form-urlencoded') ? Object.fromEntries(new URLSearchParams(body)) : {};
    const handler = open[route] || api[route];
    if (!handler) return send(res, 404, { error: { code: 404, message: 'no such path' }, result: null });
    try {
        let result;
        if (open[route]) {
            result = handler(form);
        } else {
            const account = accounts.get(String(form.publicId || multipartField(body, 'publicId')));
            if (!account || account.sessionId === null || account.sessionId !== (form.sessionId || multipartField(body, 'sessionId'))) refuse(401, 'no session');
            const c = characters.get(account.cid);
            if (!c && !beforeCharacter.has(route)) refuse(400, 'no character');
            result = handler(form, account, c, raw);
        }
        send(res, 200, { error: null, result: result === undefined ? null : result });
    } catch (e) {
        if (!(e instanceof Refusal)) console.error(route, e);
        send(res, 200, { error: { code: e instanceof Refusal ? e.code : 500, message: e.message }, result: null });
    }
}
// Where the content of the form part of that name starts, -1 when there is none: a part's name may
// come with or without quotes, and other headers may follow it.
function multipartStart(body, name) {
    const match = new RegExp('name="?' + name + '"?(?:;[^\\r]*)?\\r\\n(?:[^\\r]+\\r\\n)*\\r\\n').exec(body);
    return match ? match.index + match[0].length : -1;
}
function multipartField(body, name) {
    const start = multipartStart(body, name);
    return start < 0 ? undefined : /[^\r]*/.exec(body.slice(start))[0];
}

const server = http.createServer((req, res) => {
    const chunks = [];
    req.on('data', chunk => chunks.push(chunk));
    req.on('end', () => handle(req, res, Buffer.concat(chunks)));
});

const io = new Server(server, { path: '/socket.io', cors: { origin: '*' } });
io.on('connection', socket => {
    socket.on('join', data => {
        const cid = Number(data && data.id);
        if (!characters.has(cid)) return;
        socket.data.cid = cid;
        if (!sockets.has(cid)) sockets.set(cid, new Set());
        sockets.get(cid).add(socket);
        // A player whose connection dropped comes back into the place it left.
        const c = characters.get(cid);
        moveTo(c, location(c.location.type, c.location.instance_id));
    });
    socket.on('disconnect', () => {
        const cid = socket.data.cid;
        if (cid === undefined || !sockets.has(cid)) return;
        sockets.get(cid).delete(socket);
        if (sockets.get(cid).size > 0) return;
        sockets.delete(cid);
        const c = characters.get(cid);
        const loc = locations.get(c.location.type + ':' + c.location.instance_id);
        if (loc && loc.players.delete(cid)) emitToLocation(loc, 'event:location:character:leave', { cid });
    });
});

server.listen(PORT, HOST, () => console.log('game server stand-in listening on ' + HOST + ':' + PORT));

http.createServer((req, res) => {
    const chunks = [];
    req.on('data', chunk => chunks.push(chunk));
    req.on('end', () => {
        if (req.method === 'POST') fs.appendFileSync(path.join(__dirname, 'event-log.txt'), Buffer.concat(chunks).toString('utf8') + '\n');
        res.end();
    });
}).listen(EVENT_LOG_PORT, HOST, () => console.log('event log collector stand-in listening on ' + HOST + ':' + EVENT_LOG_PORT));
